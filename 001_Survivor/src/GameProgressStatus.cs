/*
 * Progress state of a run; QuickDebug is set apart at 100.
 */
namespace Survivor
{
    public enum GameProgressStatus
    {
        Normal,     // 普通
        New,        // 新开始 
        Win,
        Lose,

        DemoEnd,
        
        QuickDebug = 100
    }
}

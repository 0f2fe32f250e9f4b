/*
 * Conditions a mission checks within a fight, and MissionResultType, the result of a mission.
 */
namespace Survivor
{
    public enum MissionPassType
    {
        None,
        ComboInFight,       // 达到目标连击
        UnderDmgInFight,    // 保持低于
        WinInRounds,        // 限定回合内获得胜利 
        UnderAttackCntInFight,// 避开攻击
        MaxOnceMakeDmgInFight,// 达成最大单次伤害
    }
    
    public enum MissionResultType
    {
        None,
        
        LostAllCoin,
        NewItem,
        AddMoney,
    }
}

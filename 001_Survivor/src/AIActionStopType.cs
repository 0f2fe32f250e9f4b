namespace Survivor
{
    /// <summary>
    /// What can stop a prepared AI action before the enemy carries it out. The character UI shows
    /// it as a protect marker beside the prepare symbol and the attack number.
    /// </summary>
    public enum AIActionStopType
    {
        General,    // 被「中斷」卡打到才停止
        Never,      // 無法中斷
        Hit,        // 被打到就停止
    }
}

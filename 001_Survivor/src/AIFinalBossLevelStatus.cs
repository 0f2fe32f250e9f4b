namespace Survivor.AI
{
    /// <summary>
    /// The final boss's level; it rises as its hp falls or its block breaks.
    /// </summary>
    public enum AIFinalBossLevelStatus
    {
        Lv1,
        Lv2,
        Lv3,
    }
}

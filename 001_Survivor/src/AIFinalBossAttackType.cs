namespace Survivor.AI
{
    /// <summary>
    /// The final boss's current attack phase.
    /// </summary>
    public enum AIFinalBossAttackType
    {
        FireBalls,
        CenterCirle,
        PowerUp,
        LevelUp,
    }
}

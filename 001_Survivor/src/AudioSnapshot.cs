namespace Survivor
{
    /// <summary>
    /// Mixer snapshots; AudioController finds each by its enum name.
    /// </summary>
    public enum AudioSnapshot
    {
        General,
        UI,
        GameOver,
        EndFightReward,
    }
}

namespace Survivor
{
    /// <summary>
    /// Which action map a card builds when played; each value names one *ActionMap class
    /// (CharacterAction.CreateActionMap). None: the card builds no map.
    /// </summary>
    public enum CardActionMap
    {
        None,
        Attack,
        Defend,
        Spike,
        Move,
        Charge,
        UseCard,
        SwapTile,
        Pull,
        Reload,
        TrapSet,
        Back,
        Ignite,
        SelfAround,
    }
}

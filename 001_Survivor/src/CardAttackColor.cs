namespace Survivor
{
    /// <summary>
    /// The hand a card or equipment slot belongs to. None: neither hand.
    /// </summary>
    public enum CardAttackColor
    {
        None,
        Left,
        Right,
    }
}

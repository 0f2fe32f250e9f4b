namespace Survivor
{
    /// <summary>
    /// How a prepared AI attack reaches its target; picks the icon beside the attack number and the
    /// path symbols on the board.
    /// </summary>
    public enum AIActionMethodType
    {
        Melee,
        Range,
        Charge,
    }
}

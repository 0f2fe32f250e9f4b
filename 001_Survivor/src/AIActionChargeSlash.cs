namespace Survivor
{
    /// <summary>
    /// Mounted charge attack ending in a slash; the slash's shape is its execute area.
    /// </summary>
    public class AIActionChargeSlash : AIActionChargeAttack
    {
    }
}

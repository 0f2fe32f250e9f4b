namespace Survivor
{
    /// <summary>
    /// Melee slash along a line toward the target; its reach and piercing come from its execute
    /// area.
    /// </summary>
    public class AIActionDirectSlash : AIActionAttackBase
    {
    }
}

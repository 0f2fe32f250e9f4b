/*
 * Slow motion cases: a hit or a combo hit, and the last of each.
 */
namespace Survivor
{
    public enum SlowMotionType
    {
        Hit,
        LastHit,

        ComboHit,
        LastComboHit,
    }
}

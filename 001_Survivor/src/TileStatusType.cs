/*
 * Tile status with fixed values: none is 0, curse 1, burn 2.
 */
namespace Survivor
{
    public enum TileStatusType
    {
        None    = 0,
        Curse   = 1,
        Burn    = 2,
    }
}

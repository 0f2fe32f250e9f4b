/*
 * The six directions from a hex tile, going clockwise from top right.
 */
namespace Survivor
{
    /// <summary>
    /// 六边形格子的方向
    /// </summary>
    public enum HexDirect
    {
        TOP_RIGHT,
        RIGHT,
        BOTTOM_RIGHT,
        BOTTOM_LEFT,
        LEFT,
        TOP_LEFT
    }
}

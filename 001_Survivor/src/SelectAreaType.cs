/*
 * Shape of a selection area; None shows no area, and Self shows only the user.
 */
namespace Survivor
{
    public enum SelectAreaType
    {
        None,               // 无显示区域
        Self,               // 自身
        Circle,
        CircleLine,
        CircleThrough,
    }
}

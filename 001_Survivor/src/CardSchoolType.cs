/*
 * Bit flags for card schools, so one value can hold several schools at once.
 */
using System;

namespace Survivor
{
    [Flags]
    public enum CardSchoolType
    {
        /// <summary>
        /// Zero means no school bit is set.
        /// </summary>
        None        = 0,
        Tired       = 1 << 0,       // 倦怠
        Hemorrhage  = 1 << 1,       // 失血
        Block       = 1 << 2,       // 格挡
        Hunter      = 1 << 3,       // 狩猎
        Burn        = 1 << 4,       // 灼烧
    }
}

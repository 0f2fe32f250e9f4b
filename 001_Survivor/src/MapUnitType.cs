/*
 * Bit flags marking a map unit for a character: movable, passable, inside the move or action
 * range, or an action target.
 */
using System;

namespace Survivor
{
    [Flags]
    public enum MapUnitType
    {
        None            = 0,
        Movable         = 1 << 0,       // 可移动的格子
        Passable        = 1 << 1,       // 角色可通过的格子
        MoveRange       = 1 << 2,       // 角色移动的范围
        Actionable      = 1 << 3,       // 角色可行动的目标
        ActionRange     = 1 << 4,       // 角色行动的范围
        
        // Sentinel
        Last            = 1 << 5,       
    }
}

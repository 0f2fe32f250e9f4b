/*
 * Bit flags for event stages; All is zero, the value with no stage bit set.
 */
using System;

namespace Survivor
{
    [Flags]
    public enum GameEventUsingStage
    {
        All             = 0,
        Stage1          = 1 << 0,
        Stage2          = 1 << 1,
        Stage3          = 1 << 2,
    }
}

/*
 * Axis locks as [Flags]: LockX (1), LockY (2) and LockZ (4) combine by OR, so LockXZ is 5 and All
 * is 7.
 */
using System;

namespace CalriNia.VeldeLin.Definitions.ObjectInteractionService.ManipulationService
{
    [Flags]
    public enum LockAxes
    {
        None = 0,
        LockX = 1,
        LockY = 2,
        LockZ = 4,
        LockXY = LockX | LockY,
        LockXZ = LockX | LockZ,
        LockYZ = LockY | LockZ,
        All = LockX | LockY | LockZ
    }
}

/*
 * Bit flags for axes: None is zero, and XZ combines X and Z into the value 5.
 */
using System;

namespace _Absorber.Core.Jobs.Utility
{
    [Flags]
    public enum ZeroedAxis
    {
        None = 0,
        X = 1 << 0,
        Y = 1 << 1,
        Z = 1 << 2,
        XZ = X | Z
    }
}

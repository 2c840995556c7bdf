// Stand-in for MRTK2's Microsoft.MixedReality.Toolkit.Utilities.Handedness: which hand(s) a source or pose belongs to.
using System;

namespace Microsoft.MixedReality.Toolkit.Utilities
{
    [Flags]
    public enum Handedness : byte
    {
        None = 0 << 0,
        Left = 1 << 0,
        Right = 1 << 1,
        Both = Left | Right,
        Other = 1 << 2,
        Any = Other | Left | Right,
    }
}

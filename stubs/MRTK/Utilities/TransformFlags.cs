// Stand-in for MRTK2's Microsoft.MixedReality.Toolkit.Utilities.TransformFlags: which parts of a transform a manipulation changes.
using System;

namespace Microsoft.MixedReality.Toolkit.Utilities
{
    [Flags]
    public enum TransformFlags
    {
        Move = 1 << 0,
        Rotate = 1 << 1,
        Scale = 1 << 2,
    }
}

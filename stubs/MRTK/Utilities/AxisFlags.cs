// Stand-in for MRTK2's Microsoft.MixedReality.Toolkit.Utilities.AxisFlags: axes a constraint acts on.
using System;

namespace Microsoft.MixedReality.Toolkit.Utilities
{
    [Flags]
    public enum AxisFlags
    {
        XAxis = 1 << 0,
        YAxis = 1 << 1,
        ZAxis = 1 << 2,
    }
}

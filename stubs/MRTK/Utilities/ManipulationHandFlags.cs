// Stand-in for MRTK2's Microsoft.MixedReality.Toolkit.Utilities.ManipulationHandFlags: one- or two-handed manipulation.
using System;

namespace Microsoft.MixedReality.Toolkit.Utilities
{
    [Flags]
    public enum ManipulationHandFlags
    {
        OneHanded = 1 << 0,
        TwoHanded = 1 << 1,
    }
}

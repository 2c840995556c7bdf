// Stand-in for MRTK2's Microsoft.MixedReality.Toolkit.Utilities.ManipulationProximityFlags: near or far manipulation.
using System;

namespace Microsoft.MixedReality.Toolkit.Utilities
{
    [Flags]
    public enum ManipulationProximityFlags
    {
        Near = 1 << 0,
        Far = 1 << 1,
    }
}

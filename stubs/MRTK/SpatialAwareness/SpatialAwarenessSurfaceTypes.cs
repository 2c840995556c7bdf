// Stand-in for MRTK2's Microsoft.MixedReality.Toolkit.SpatialAwareness.SpatialAwarenessSurfaceTypes: kinds of observed surface.
using System;

namespace Microsoft.MixedReality.Toolkit.SpatialAwareness
{
    [Flags]
    public enum SpatialAwarenessSurfaceTypes
    {
        Unknown = 1 << 0,
        Floor = 1 << 1,
        Ceiling = 1 << 2,
        Wall = 1 << 3,
        Platform = 1 << 4,
        Background = 1 << 5,
        World = 1 << 6,
        Inferred = 1 << 7,
    }
}

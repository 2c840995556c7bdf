// Stand-in for MRTK2's Microsoft.MixedReality.Toolkit.SpatialAwareness.SpatialAwarenessMeshLevelOfDetail: observed mesh density.
namespace Microsoft.MixedReality.Toolkit.SpatialAwareness
{
    public enum SpatialAwarenessMeshLevelOfDetail
    {
        Custom = -1,
        Coarse = 0,
        Medium = 1,
        Fine = 2,
        Unlimited = 255,
    }
}

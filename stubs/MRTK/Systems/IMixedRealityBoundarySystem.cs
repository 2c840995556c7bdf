// Stand-in for MRTK2's Microsoft.MixedReality.Toolkit.Boundary.IMixedRealityBoundarySystem: the play-area boundary system (not run here).
namespace Microsoft.MixedReality.Toolkit.Boundary
{
    public interface IMixedRealityBoundarySystem : IMixedRealityEventSystem
    {
        float BoundaryHeight { get; set; }

        bool ShowFloor { get; set; }
    }
}

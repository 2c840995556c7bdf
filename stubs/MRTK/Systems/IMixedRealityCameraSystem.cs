// Stand-in for MRTK2's Microsoft.MixedReality.Toolkit.CameraSystem.IMixedRealityCameraSystem: the camera settings system (not run here).
namespace Microsoft.MixedReality.Toolkit.CameraSystem
{
    public interface IMixedRealityCameraSystem : IMixedRealityService
    {
        bool IsOpaque { get; }
    }
}

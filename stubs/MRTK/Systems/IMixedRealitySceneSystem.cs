// Stand-in for MRTK2's Microsoft.MixedReality.Toolkit.SceneSystem.IMixedRealitySceneSystem: the scene loading system (not run here).
namespace Microsoft.MixedReality.Toolkit.SceneSystem
{
    public interface IMixedRealitySceneSystem : IMixedRealityEventSystem
    {
        bool SceneOperationInProgress { get; }

        float SceneOperationProgress { get; }
    }
}

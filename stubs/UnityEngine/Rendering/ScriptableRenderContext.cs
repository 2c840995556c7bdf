// Stand-in for Unity's UnityEngine.Rendering.ScriptableRenderContext (core module): a render context value; submits nothing.
namespace UnityEngine.Rendering
{
    public struct ScriptableRenderContext
    {
        public void Submit() { }
        public void ExecuteCommandBuffer(CommandBuffer commandBuffer) { }
        public void SetupCameraProperties(Camera camera, bool stereoSetup = false) { }
        public void DrawSkybox(Camera camera) { }
    }
}

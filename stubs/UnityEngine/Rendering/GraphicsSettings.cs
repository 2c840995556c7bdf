// Stand-in for Unity's UnityEngine.Rendering.GraphicsSettings (core module): the current render pipeline asset, data only.
namespace UnityEngine.Rendering
{
    public sealed class GraphicsSettings : Object
    {
        public static RenderPipelineAsset renderPipelineAsset { get; set; }
        public static RenderPipelineAsset defaultRenderPipeline { get => renderPipelineAsset; set => renderPipelineAsset = value; }
        public static RenderPipelineAsset currentRenderPipeline => QualitySettings.renderPipeline ?? renderPipelineAsset;
        public static bool lightsUseLinearIntensity { get; set; }
        public static bool useScriptableRenderPipelineBatching { get; set; }
    }
}

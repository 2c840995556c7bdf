// Stand-in for Unity's UnityEngine.Rendering.HighDefinition.HDRenderPipelineAsset (HDRP package): the pipeline asset type, data only.
namespace UnityEngine.Rendering.HighDefinition
{
    public class HDRenderPipelineAsset : RenderPipelineAsset
    {
    }
}

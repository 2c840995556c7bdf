// Stand-in for Unity's UnityEngine.Rendering.Universal.UniversalRenderPipeline (URP package): the pipeline type and its single-camera render request; nothing is rendered.
namespace UnityEngine.Rendering.Universal
{
    public sealed class UniversalRenderPipeline : RenderPipeline
    {
        public class SingleCameraRequest
        {
            public RenderTexture destination = null;
            public int mipLevel = 0;
            public CubemapFace face = CubemapFace.Unknown;
            public int slice = 0;
        }

        public static UniversalRenderPipelineAsset asset => GraphicsSettings.currentRenderPipeline as UniversalRenderPipelineAsset;
        public static float maxShadowBias => 10f;
        public static float minRenderScale => 0.1f;
        public static float maxRenderScale => 2f;
    }
}

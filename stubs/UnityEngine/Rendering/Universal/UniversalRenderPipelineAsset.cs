// Stand-in for Unity's UnityEngine.Rendering.Universal.UniversalRenderPipelineAsset (URP package): pipeline settings as data.
namespace UnityEngine.Rendering.Universal
{
    public class UniversalRenderPipelineAsset : RenderPipelineAsset
    {
        public bool supportsCameraDepthTexture { get; set; }
        public bool supportsCameraOpaqueTexture { get; set; }
        public bool supportsHDR { get; set; } = true;
        public int msaaSampleCount { get; set; } = 1;
        public float renderScale { get; set; } = 1f;
        public float shadowDistance { get; set; } = 50f;
        public int shadowCascadeCount { get; set; } = 1;
        /// <summary>
        /// Fixed true here, unlike URP, where these reflect the asset's light shadow settings.
        /// </summary>
        public bool supportsMainLightShadows => true;
        public bool supportsAdditionalLightShadows => true;
        public bool supportsDynamicBatching { get; set; }
        public bool useSRPBatcher { get; set; } = true;
        public int maxAdditionalLightsCount { get; set; } = 4;
    }
}

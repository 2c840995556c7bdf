using UnityEngine;
using UnityEngine.Rendering.Universal;

namespace CalriNia.ARES
{
    /// <summary>
    /// Wrapper Class to access to the URP Asset. Used to manage depth buffer creation on the handheld that was removed in URP 11.
    /// </summary>
    public class RenderPipelineRuntimeController : MonoBehaviour
    {
        [SerializeField]
        private UniversalRenderPipelineAsset _universalRenderPipelineAsset;

        [SerializeField]
        private UniversalRenderPipelineAsset _universalRenderPipelineAssetPro;

        /// <summary>
        /// Toggles Depth Texture Creation on URP Asset
        /// </summary>
        /// <param name="active">Depth Creation State</param>
        public void ActivateDepthTexture(bool active)
        {
            // Both assets change together so the flag holds whichever one is active. In the
            // Editor, the change is written to the asset and outlasts Play mode.
            _universalRenderPipelineAsset.supportsCameraDepthTexture = active;
            _universalRenderPipelineAssetPro.supportsCameraDepthTexture = active;
        }
    }
}

// Stand-in for Unity's UnityEngine.Rendering.Universal.UniversalAdditionalCameraData and camera extensions (URP package): per-camera settings as data.
using System.Collections.Generic;

namespace UnityEngine.Rendering.Universal
{
    [DisallowMultipleComponent]
    public class UniversalAdditionalCameraData : MonoBehaviour
    {
        public CameraRenderType renderType { get; set; } = CameraRenderType.Base;
        public List<Camera> cameraStack { get; } = new List<Camera>();
        public bool renderShadows { get; set; } = true;
        public bool renderPostProcessing { get; set; }
        public bool requiresDepthTexture { get; set; }
        public bool requiresColorTexture { get; set; }
        public CameraOverrideOption requiresDepthOption { get; set; }
        public CameraOverrideOption requiresColorOption { get; set; }
        public AntialiasingMode antialiasing { get; set; }
        public bool stopNaN { get; set; }
        public bool dithering { get; set; }
        public bool allowXRRendering { get; set; } = true;
        public LayerMask volumeLayerMask { get; set; } = 1;
        public Transform volumeTrigger { get; set; }
        public bool clearDepth { get; set; } = true;

        /// <summary>
        /// Ignored here, unlike URP, where the index picks which renderer from the pipeline asset's
        /// renderer list this camera uses.
        /// </summary>
        public void SetRenderer(int index) { }
    }

    public static class CameraExtensions
    {
        public static UniversalAdditionalCameraData GetUniversalAdditionalCameraData(this Camera camera)
        {
            var data = camera.GetComponent<UniversalAdditionalCameraData>();
            return data != null ? data : camera.gameObject.AddComponent<UniversalAdditionalCameraData>();
        }
    }

    public enum CameraRenderType { Base = 0, Overlay = 1 }

    public enum CameraOverrideOption { Off = 0, On = 1, UsePipelineSettings = 2 }

    public enum AntialiasingMode { None = 0, FastApproximateAntialiasing = 1, SubpixelMorphologicalAntiAliasing = 2, TemporalAntiAliasing = 3 }
}

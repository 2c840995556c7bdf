using CalriNia.VeldeLin.Core.Application;
using CalriNia.VeldeLin.Core.Services;
using UnityEngine;

namespace CalriNia.Services.SpatialAwarenessService
{
    /// <summary>
    /// Asset holding the switches and sub-configurations that the spatial awareness service reads
    /// once, in its constructor, to decide which sub-services to register.
    /// </summary>
    [CreateAssetMenu(menuName = "CalriNia/Services/Spatial Awareness Service/Spatial Awareness Service Configuration", fileName = "CalriNiaSpatialAwarenessServiceConfiguration", order = 6)]
    public class CalriNiaSpatialAwarenessServiceConfiguration : BaseCalriNiaSpatialAwarenessServiceConfiguration
    {
        [Header("Bar Code Service")]
        [SerializeField]
        [Tooltip("Enable the Bar Code service used by yhe Spatial Awareness Service.")]
        private bool _enableBarCodeService;

        /// <summary>
        /// If <see langword="true"/>, the Bar Code service is initialized by the Spatial Awareness service.
        /// </summary>
        public bool IsBarCodeServiceEnabled
        {
            // True only when the flag is set and both the configuration and its implementation
            // type are assigned, so registration can dereference them without its own checks.
            get => _barCodeServiceConfiguration != null && _barCodeServiceConfiguration.BarCodeServiceImplementation != null && _enableBarCodeService;
            private set => _enableBarCodeService = value;
        }

        [SerializeField]
        [Tooltip("Configuration of the Real-World Reference Service used by the Spatial Awareness Service.")]
        private BaseCalriNiaBarCodeServiceConfiguration _barCodeServiceConfiguration;

        /// <summary>
        /// The Bar Code Service used by the Spatial Awareness Service.
        /// </summary>
        public BaseCalriNiaBarCodeServiceConfiguration CalriNiaBarCodeServiceConfiguration
        {
            get => _barCodeServiceConfiguration;
            private set => _barCodeServiceConfiguration = value;
        }

        [Header("Image Tracking")]
        [SerializeField]
        [Tooltip("Enable the Image Tracking Service used by the Spatial Awareness Service.")]
        private bool _enableImageTrackingService;

        /// <summary>
        /// If <see langword="true"/>, the Image Tracking service is initialized by the Spatial Awareness service.
        /// </summary>
        public bool IsImageTrackingServiceEnabled
        {
            // Same rule as the bar code switch: flag, configuration and implementation type must
            // all be present, otherwise the image tracking service is never registered.
            get => _imageTrackingServiceConfiguration != null && _imageTrackingServiceConfiguration.ImageTrackingServiceImplementation != null && _enableImageTrackingService;
            private set => _enableImageTrackingService = value;
        }

        [SerializeField]
        [Tooltip("Configuration of the Image Tracking Service used by the Spatial Awareness Service.")]
        private BaseCalriNiaImageTrackingServiceConfiguration _imageTrackingServiceConfiguration;

        /// <summary>
        /// The Image Tracking Service used by the Spatial Awareness Service.
        /// </summary>
        public BaseCalriNiaImageTrackingServiceConfiguration ImageTrackingServiceConfiguration
        {
            get => _imageTrackingServiceConfiguration;
            private set => _imageTrackingServiceConfiguration = value;
        }
    }
}

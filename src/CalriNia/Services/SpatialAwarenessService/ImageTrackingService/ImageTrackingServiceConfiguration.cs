/*
 * Defines the Inspector-edited profile for the image tracking service. It holds two lists of
 * containers, and each container pairs platform parameters with one ImageTrackerConfiguration
 * asset, in the same way as the bar code service's containers.
 */
using CalriNia.VeldeLin.Core.Application;
using CalriNia.VeldeLin.Core.Services;
using CalriNia.VeldeLin.Utilities.PlatformUtils;
using System.Collections.Generic;
using UnityEngine;

namespace CalriNia.Services.SpatialAwarenessService.ImageTrackingService
{
    /// <summary>
    /// _containerName has no accessor; code can read only DeviceParameters and
    /// ImageTrackerConfiguration.
    /// </summary>
    [System.Serializable]
    public class ImageTrackerConfigurationContainer
    {
        [SerializeField]
        private string _containerName;

        [SerializeField]
        private GUIPlatformParameters _deviceParameters;
        public GUIPlatformParameters DeviceParameters => _deviceParameters;

        [SerializeField]
        private ImageTrackerConfiguration _imageTrackerConfiguration;
        public ImageTrackerConfiguration ImageTrackerConfiguration => _imageTrackerConfiguration;
    }

    /// <summary>
    /// The order argument sets where this entry appears in Unity's Create asset menu.
    /// </summary>
    [CreateAssetMenu(menuName = "CalriNia/Services/Spatial Awareness Service/Image Tracking Sub-Service/Image Tracking Service Configuration", fileName = "CalriNiaImageTrackingServiceConfiguration", order = 8)]
    public class CalriNiaImageTrackingServiceConfiguration : BaseCalriNiaImageTrackingServiceConfiguration
    {
        [Tooltip("List all required configurations here.")]
        [SerializeField]
        private List<ImageTrackerConfigurationContainer> _imageTrackerConfigurationContainers;
        public List<ImageTrackerConfigurationContainer> ImageTrackerConfigurationContainers => _imageTrackerConfigurationContainers;

        /// <summary>
        /// Kept apart from the first list; the bar code profile documents its counterpart as
        /// configurations for ISAR split screen mode.
        /// </summary>
        [SerializeField]
        private List<ImageTrackerConfigurationContainer> _ISARImageTrackerConfigurationContainers;
        public List<ImageTrackerConfigurationContainer> ISARImageTrackerConfigurationContainers => _ISARImageTrackerConfigurationContainers;
    }
}

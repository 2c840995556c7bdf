/*
 * Serializable pairing, edited in the Inspector, of platform parameters with one
 * BarCodeTrackerConfiguration asset; CalriNiaBarCodeServiceConfiguration keeps lists of these
 * containers, and _containerName has no accessor here.
 */
using CalriNia.VeldeLin.Utilities.PlatformUtils;
using UnityEngine;

namespace CalriNia.Services.SpatialAwarenessService.BarCodeService
{
    [System.Serializable]
    public class BarCodeTrackerConfigurationContainer
    {
        [SerializeField]
        private string _containerName;

        [SerializeField]
        private GUIPlatformParameters _deviceParameters;
        public GUIPlatformParameters DeviceParameters => _deviceParameters;

        [SerializeField]
        private BarCodeTrackerConfiguration _barCodeTrackerConfiguration;
        public BarCodeTrackerConfiguration BarCodeTrackerConfiguration => _barCodeTrackerConfiguration;
    }
}

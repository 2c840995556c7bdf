using CalriNia.VeldeLin.Core.Application;
using CalriNia.VeldeLin.Core.Services;
using System.Collections.Generic;
using UnityEngine;

namespace CalriNia.Services.SpatialAwarenessService.BarCodeService
{
    /// <summary>
    /// Configuration profile for the Bar Code Service.
    /// </summary>
    [CreateAssetMenu(menuName = "CalriNia/Services/Spatial Awareness Service/Bar Code Sub-Service/Bar Code Service Configuration", fileName = "CalriNiaBarCodeServiceConfiguration", order = 7)]
    public class CalriNiaBarCodeServiceConfiguration : BaseCalriNiaBarCodeServiceConfiguration
    {
        /// <summary>
        /// Each entry ties a tracker configuration to device parameters; list every device the app
        /// should support here.
        /// </summary>
        [Tooltip("List all required configurations here.")]
        [SerializeField]
        private List<BarCodeTrackerConfigurationContainer> _barCodeTrackerConfigurationContainers;
        /// <summary>
        /// Configuration Profiles for the HoloLens HMD.
        /// </summary>
        public List<BarCodeTrackerConfigurationContainer> BarCodeTrackerConfigurationContainers => _barCodeTrackerConfigurationContainers;

        /// <summary>
        /// Kept separate from the default list so split screen mode can carry its own tracker and
        /// prefab choices.
        /// </summary>
        [SerializeField]
        private List<BarCodeTrackerConfigurationContainer> _ISARBarCodeTrackerConfigurationContainers;
        /// <summary>
        /// Configuration Profiles for ISAR split screen mode.
        /// </summary>
        public List<BarCodeTrackerConfigurationContainer> ISARBarCodeTrackerConfigurationContainers => _ISARBarCodeTrackerConfigurationContainers;
    }
}

/*
 * An asset that records which ICalriNiaSpatialAwarenessService class is created at runtime. It
 * adds no settings beyond that type to the inherited base configuration.
 */
using UnityEngine;
using Microsoft.MixedReality.Toolkit;
using Microsoft.MixedReality.Toolkit.Utilities;

namespace CalriNia.VeldeLin.Core.Services
{
    /// <summary>
    /// Create menu entry with order 6 and default file name
    /// DefaultCalriNiaSpatialAwarenessServiceConfiguration.
    /// </summary>
    [CreateAssetMenu(
        menuName = "CalriNia/CalnoDex/Default Service Configurations/Spatial Awareness Service",
        fileName = "DefaultCalriNiaSpatialAwarenessServiceConfiguration", order = 6)]
    public class BaseCalriNiaSpatialAwarenessServiceConfiguration : BaseCalnoDexServiceConfiguration
    {
        /// <summary>
        /// The dropdown lists only implementations of ICalriNiaSpatialAwarenessService, flat rather
        /// than grouped by namespace.
        /// </summary>
        [Implements(typeof(ICalriNiaSpatialAwarenessService), TypeGrouping.None)]
        [SerializeField] [Tooltip("Spatial Awareness Service Class to instantiate at runtime.")]
        private SystemType _spatialAwarenessServiceImplementation;
        
        /// <summary>
        /// Exposes the serialized type read-only; the setter is private, so other code cannot swap
        /// the implementation after the asset loads.
        /// </summary>
        public SystemType SpatialAwarenessServiceImplementation { get => _spatialAwarenessServiceImplementation; 
            private set => _spatialAwarenessServiceImplementation = value; }
    }
}

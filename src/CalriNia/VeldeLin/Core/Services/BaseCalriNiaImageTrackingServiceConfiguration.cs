/*
 * An asset that stores the ICalriNiaImageTrackingService class to create at runtime. It adds
 * nothing beyond that type to the shared base configuration settings.
 */
using UnityEngine;
using Microsoft.MixedReality.Toolkit;
using Microsoft.MixedReality.Toolkit.Utilities;

namespace CalriNia.VeldeLin.Core.Services
{
    /// <summary>
    /// Create menu entry with order 8 and default file name
    /// DefaultCalriNiaImageTrackingServiceConfiguration.
    /// </summary>
    [CreateAssetMenu(menuName = "CalriNia/CalnoDex/Default Service Configurations/Image Tracking Service", 
                     fileName = "DefaultCalriNiaImageTrackingServiceConfiguration", order = 8)]
    public class BaseCalriNiaImageTrackingServiceConfiguration : BaseCalnoDexServiceConfiguration
    {
        /// <summary>
        /// ByNamespaceFlat groups the candidate ICalriNiaImageTrackingService implementations by
        /// namespace in the dropdown. The chosen class is instantiated at runtime.
        /// </summary>
        [Implements(typeof(ICalriNiaImageTrackingService), TypeGrouping.ByNamespaceFlat)]
        [SerializeField] [Tooltip("Image Tracking Service Class to instantiate at runtime.")]
        private SystemType _imageTrackingServiceImplementation;
        
        /// <summary>
        /// Read-only outside the class; the serialized field is what the inspector changes, and
        /// this property simply returns it.
        /// </summary>
        public SystemType ImageTrackingServiceImplementation { get => _imageTrackingServiceImplementation; 
            private set => _imageTrackingServiceImplementation = value; }
    }
}

/*
 * An abstract base for configuration assets that select an ICalriNiaMetadataProviderService
 * implementation; concrete subclasses supply the asset.
 */
using Microsoft.MixedReality.Toolkit;
using Microsoft.MixedReality.Toolkit.Utilities;
using UnityEngine;

namespace CalriNia.VeldeLin.Core.Services
{
    public abstract class BaseCalriNiaMetadataServiceConfiguration : BaseCalnoDexServiceConfiguration
    {
        /// <summary>
        /// The dropdown filters on ICalriNiaMetadataProviderService, not on a type named after the
        /// field.
        /// </summary>
        [Implements(typeof(ICalriNiaMetadataProviderService), TypeGrouping.None)]
        [SerializeField] [Tooltip("Metadata Provider Service Class to instantiate at runtime.")]
        private SystemType _metadataServiceImplementation;
        
        /// <summary>
        /// Only this class or Unity serialization can change the value.
        /// </summary>
        public SystemType MetadataServiceImplementation { get => _metadataServiceImplementation; 
            private set => _metadataServiceImplementation = value; }
    }
}

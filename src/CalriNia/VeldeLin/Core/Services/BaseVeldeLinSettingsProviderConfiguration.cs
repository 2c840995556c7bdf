using Microsoft.MixedReality.Toolkit;
using Microsoft.MixedReality.Toolkit.Utilities;
using Sirenix.OdinInspector;
using UnityEngine;

namespace CalriNia.VeldeLin.Core.Services
{
    /// <summary>
    /// Asset choosing which settings-provider class to create at runtime. Implements limits
    /// inspector choices to types that implement ICalnoDexSettingsProvider.
    /// </summary>
    [CreateAssetMenu(menuName = "CalriNia/CalnoDex/Default Service Configurations/Application Settings Provider", fileName = "DefaultCalnoDexSettingsProviderConfiguration", order = 2)]
    public class BaseVeldeLinSettingsProviderConfiguration : BaseCalnoDexServiceConfiguration
    {
        /// <summary>
        /// The Application Settings Provider Class
        /// </summary>
        [SerializeField]
        [Tooltip("Application Settings Provider Class to instantiate at runtime.")]
        [Implements(typeof(ICalnoDexSettingsProvider), TypeGrouping.None)]
        private SystemType _applicationSettingsProviderImplementation;
		
		
        /// <summary>
        /// The Application Settings Provider Class
        /// </summary>
        [ReadOnly]
        [ShowInInspector]
        public SystemType ApplicationSettingsProviderImplementation
        {
            // Shown read-only in the inspector. The value is edited only through the serialized
            // field above.
            get { return _applicationSettingsProviderImplementation; }
            private set { _applicationSettingsProviderImplementation = value; }
        }
    }
}

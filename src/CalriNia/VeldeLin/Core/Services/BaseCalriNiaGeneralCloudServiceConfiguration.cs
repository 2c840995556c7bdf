/*
 * An asset that names the ICalriNiaGeneralCloudService class to create at runtime, together with a
 * serialized list of custom cloud service configurations. Each entry in that list supplies its own
 * implementation type and a root directory name. Both values are set through the inspector, since
 * the property setters are private.
 */
using System.Collections.Generic;
using Microsoft.MixedReality.Toolkit;
using Microsoft.MixedReality.Toolkit.Utilities;
using UnityEngine;

namespace CalriNia.VeldeLin.Core.Services
{
    /// <summary>
    /// Menu order 18 is the highest among the shown service configuration entries.
    /// </summary>
    [CreateAssetMenu(menuName = "CalriNia/CalnoDex/Default Service Configurations/General Cloud Service",
                     fileName = "DefaultCalriNiaGeneralCloudServiceConfiguration", order = 18)]
    public class BaseCalriNiaGeneralCloudServiceConfiguration : BaseCalnoDexServiceConfiguration
    {
        /// <summary>
        /// TypeGrouping.None lists candidate implementations in one flat dropdown instead of
        /// grouping them by namespace.
        /// </summary>
        [Implements(typeof(ICalriNiaGeneralCloudService), TypeGrouping.None)]
        [SerializeField] [Tooltip("General Cloud Service Class to instantiate at runtime.")]
        private SystemType _generalCloudServiceImplementation;

        public SystemType GeneralCloudServiceImplementation
        {
            get => _generalCloudServiceImplementation;
            private set => _generalCloudServiceImplementation = value;
        }

        /// <summary>
        /// The element type is abstract, so only assets of concrete subclasses can be assigned
        /// here.
        /// </summary>
        [SerializeField] [Tooltip("Sub Cloud Service Classes to instantiate at runtime.")]
        private List<BaseCalriNiaCustomCloudServiceConfiguration> _customCloudServiceConfigurations;

        /// <summary>
        /// The getter returns the same list instance the asset serializes, so changes made by
        /// callers modify this asset's data.
        /// </summary>
        public List<BaseCalriNiaCustomCloudServiceConfiguration> CustomCloudServiceConfigurations
        {
            get => _customCloudServiceConfigurations;
            private set => _customCloudServiceConfigurations = value;
        }
    }
}

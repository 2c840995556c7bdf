/*
 * An asset that selects the ICalriNiaGeneralImportService class to instantiate at runtime and
 * holds a list of custom import service configurations. Each entry exposes an import priority and
 * its post-import procedure configurations.
 */
using System.Collections.Generic;
using Microsoft.MixedReality.Toolkit;
using Microsoft.MixedReality.Toolkit.Utilities;
using UnityEngine;

namespace CalriNia.VeldeLin.Core.Services
{
    /// <summary>
    /// Menu order 12 and the default file name apply when the asset is created from the Unity
    /// Create menu.
    /// </summary>
    [CreateAssetMenu(
        menuName = "CalriNia/CalnoDex/Default Service Configurations/General Import Service",
        fileName = "DefaultCalriNiaGeneralImportServiceConfiguration", order = 12)]
    public class BaseCalriNiaGeneralImportServiceConfiguration : BaseCalnoDexServiceConfiguration
    {
        /// <summary>
        /// TypeGrouping.None shows implementers of ICalriNiaGeneralImportService in a single flat
        /// dropdown.
        /// </summary>
        [Implements(typeof(ICalriNiaGeneralImportService), TypeGrouping.None)]
        [SerializeField] [Tooltip("General Import Service Class to instantiate at runtime.")]
        private SystemType _generalImportServiceImplementation;
        
        public SystemType GeneralImportServiceImplementation { get => _generalImportServiceImplementation; 
            private set => _generalImportServiceImplementation = value; }
        
        /// <summary>
        /// The list keeps entries in inspector order; ImportPriority is a separate value held on
        /// each entry. The element type is abstract, so only concrete subclass assets fit.
        /// </summary>
        [SerializeField] [Tooltip("Sub Import Service Classes to instantiate at runtime.")]
        private List<BaseCalriNiaCustomImportServiceConfiguration> _customImportServiceConfigurations;

        /// <summary>
        /// The getter returns the stored list itself, not a copy.
        /// </summary>
        public List<BaseCalriNiaCustomImportServiceConfiguration> CustomImportServiceConfigurations
        {
            get => _customImportServiceConfigurations;
            private set => _customImportServiceConfigurations = value;
        }
    }
}

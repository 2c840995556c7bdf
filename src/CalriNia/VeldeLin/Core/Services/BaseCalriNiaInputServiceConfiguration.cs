/*
 * An asset that records which ICalriNiaInputService class is instantiated at runtime.
 */
using UnityEngine;
using Microsoft.MixedReality.Toolkit;
using Microsoft.MixedReality.Toolkit.Utilities;

namespace CalriNia.VeldeLin.Core.Services
{
    /// <summary>
    /// Shares menu order 5 with the Input Handler Provider configuration entry.
    /// </summary>
    [CreateAssetMenu(menuName = "CalriNia/CalnoDex/Default Service Configurations/Input Service",
                     fileName = "DefaultCalriNiaInputServiceConfiguration", order = 5)]
    public class BaseCalriNiaInputServiceConfiguration : BaseCalnoDexServiceConfiguration
    {
        /// <summary>
        /// TypeGrouping.None lists matching implementations without namespace grouping.
        /// </summary>
        [Implements(typeof(ICalriNiaInputService), TypeGrouping.None)]
        [SerializeField] [Tooltip("Input Service Class to instantiate at runtime.")]
        private SystemType _inputServiceImplementation;
        
        /// <summary>
        /// Read-only to other code because of the private setter.
        /// </summary>
        public SystemType InputServiceImplementation { get => _inputServiceImplementation; private set => _inputServiceImplementation = value; }
    }
}

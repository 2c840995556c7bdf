/*
 * An asset that names the ICalriNiaObjectInteractionService class to instantiate at runtime.
 */
using Microsoft.MixedReality.Toolkit;
using Microsoft.MixedReality.Toolkit.Utilities;
using UnityEngine;

namespace CalriNia.VeldeLin.Core.Services
{
    /// <summary>
    /// Create menu entry with order 14; new assets default to the name
    /// DefaultCalriNiaObjectInteractionServiceConfiguration.
    /// </summary>
    [CreateAssetMenu(
        menuName = "CalriNia/CalnoDex/Default Service Configurations/Object Interaction Service",
        fileName = "DefaultCalriNiaObjectInteractionServiceConfiguration", order = 14)]
    public class BaseCalriNiaObjectInteractionServiceConfiguration : BaseCalnoDexServiceConfiguration
    {
        /// <summary>
        /// The dropdown lists only ICalriNiaObjectInteractionService implementations, flat rather
        /// than grouped.
        /// </summary>
        [Implements(typeof(ICalriNiaObjectInteractionService), TypeGrouping.None)]
        [SerializeField] [Tooltip("Object Interaction Service Class to instantiate at runtime.")]
        private SystemType _objectInteractionServiceImplementation;
        
        /// <summary>
        /// The private setter means callers read the selected type but cannot replace it; inspector
        /// edits reach the field directly through serialization.
        /// </summary>
        public SystemType ObjectInteractionServiceImplementation { get => _objectInteractionServiceImplementation; 
            private set => _objectInteractionServiceImplementation = value; }
    }
}

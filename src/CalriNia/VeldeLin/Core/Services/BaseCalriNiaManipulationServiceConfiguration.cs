/*
 * An abstract base for configuration assets that pick an ICalriNiaManipulationService
 * implementation. It has no Create menu entry, so only concrete subclasses become assets.
 */
using Microsoft.MixedReality.Toolkit;
using Microsoft.MixedReality.Toolkit.Utilities;
using UnityEngine;

namespace CalriNia.VeldeLin.Core.Services
{
    public abstract class BaseCalriNiaManipulationServiceConfiguration : BaseCalnoDexServiceConfiguration
    {
        /// <summary>
        /// Dropdown of ICalriNiaManipulationService implementers, shown flat.
        /// </summary>
        [Implements(typeof(ICalriNiaManipulationService), TypeGrouping.None)]
        [SerializeField] [Tooltip("Manipulation Service Class to instantiate at runtime.")]
        private SystemType _manipulationServiceImplementation;
        
        /// <summary>
        /// Subclasses cannot write the value through this private setter.
        /// </summary>
        public SystemType ManipulationServiceImplementation { get => _manipulationServiceImplementation; 
            private set => _manipulationServiceImplementation = value; }
    }
}

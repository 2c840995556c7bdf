/*
 * Holds the ICalriNiaSelectionService type for concrete subclass assets; being abstract, it has no
 * Create menu entry.
 */
using Microsoft.MixedReality.Toolkit;
using Microsoft.MixedReality.Toolkit.Utilities;
using UnityEngine;

namespace CalriNia.VeldeLin.Core.Services
{
    /// <summary>
    /// Service Configuration for a general Selection service.
    /// </summary>
    public abstract class BaseCalriNiaSelectionServiceConfiguration : BaseCalnoDexServiceConfiguration
    {
        /// <summary>
        /// Flat dropdown restricted to implementers of ICalriNiaSelectionService.
        /// </summary>
        [Implements(typeof(ICalriNiaSelectionService), TypeGrouping.None)]
        [SerializeField] [Tooltip("Selection Service Class to instantiate at runtime.")]
        private SystemType _selectionServiceImplementation;
        /// <summary>
        /// The private setter leaves the value to this class and serialization.
        /// </summary>
        public SystemType SelectionServiceImplementation { get => _selectionServiceImplementation;
            private set => _selectionServiceImplementation = value; }
    }
}

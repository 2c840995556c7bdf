/*
 * An asset that chooses the ICalriNiaInputHandlerProvider class to instantiate at runtime.
 */
using Microsoft.MixedReality.Toolkit;
using Microsoft.MixedReality.Toolkit.Utilities;
using UnityEngine;

namespace CalriNia.VeldeLin.Core.Services
{
    /// <summary>
    /// Order 5 is also used by the Input Service configuration menu entry, so the two share the
    /// same sort position in the Create menu.
    /// </summary>
    [CreateAssetMenu(menuName = "CalriNia/CalnoDex/Default Service Configurations/Input Handler Provider",
                     fileName = "DefaultCalriNiaInputHandlerProviderConfiguration", order = 5)]
    public class BaseCalriNiaInputHandlerProviderConfiguration : BaseCalnoDexServiceConfiguration
    {
        /// <summary>
        /// ByNamespaceFlat groups the dropdown by full namespace. Only types implementing
        /// ICalriNiaInputHandlerProvider are offered.
        /// </summary>
        [Implements(typeof(ICalriNiaInputHandlerProvider), TypeGrouping.ByNamespaceFlat)]
        [SerializeField] [Tooltip("Input Handler Provider Class to instantiate at runtime.")]
        private SystemType _inputHandlerProviderImplementation;
        
        /// <summary>
        /// Returns the serialized type; the private setter leaves the inspector as the editing
        /// path.
        /// </summary>
        public SystemType InputHandlerProviderImplementation { get => _inputHandlerProviderImplementation; private set => _inputHandlerProviderImplementation = value; }
    }
}

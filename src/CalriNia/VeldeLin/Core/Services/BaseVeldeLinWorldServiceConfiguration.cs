/*
 * An asset that names the IVeldeLinWorldService class to instantiate at runtime. The shared
 * initialization settings come from the base class.
 */
using Microsoft.MixedReality.Toolkit;
using Microsoft.MixedReality.Toolkit.Utilities;
using UnityEngine;

namespace CalriNia.VeldeLin.Core.Services
{
    /// <summary>
    /// Create menu entry with order 4, listed under the label App World Service.
    /// </summary>
    [CreateAssetMenu(menuName = "CalriNia/CalnoDex/Default Service Configurations/App World Service",
                     fileName = "DefaultVeldeLinWorldServiceConfiguration", order = 4)]
    public class BaseVeldeLinWorldServiceConfiguration : BaseCalnoDexServiceConfiguration
    {
        /// <summary>
        /// The dropdown offers only classes implementing IVeldeLinWorldService, listed without
        /// namespace grouping.
        /// </summary>
        [Implements(typeof(IVeldeLinWorldService), TypeGrouping.None)]
        [SerializeField] [Tooltip("App World Service Class to instantiate at runtime.")]
        private SystemType _appWorldServiceImplementation;
        
        /// <summary>
        /// Read-only to other code; the inspector edits the serialized field behind it.
        /// </summary>
        public SystemType AppWorldServiceImplementation { get => _appWorldServiceImplementation; private set => _appWorldServiceImplementation = value; }
    }
}

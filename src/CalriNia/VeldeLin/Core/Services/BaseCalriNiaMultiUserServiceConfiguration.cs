/*
 * Stores the ICalriNiaMultiUserService type for concrete subclass assets, with no Create menu
 * entry of its own.
 */
using Microsoft.MixedReality.Toolkit;
using Microsoft.MixedReality.Toolkit.Utilities;
using UnityEngine;

namespace CalriNia.VeldeLin.Core.Services
{
    /// <summary>
    /// Service Configuration for a general Multiuser service.
    /// </summary>
    public abstract class BaseCalriNiaMultiUserServiceConfiguration : BaseCalnoDexServiceConfiguration
    {
        /// <summary>
        /// TypeGrouping.None gives a flat list of ICalriNiaMultiUserService implementers.
        /// </summary>
        [Implements(typeof(ICalriNiaMultiUserService), TypeGrouping.None)]
        [SerializeField] [Tooltip("Multi-User Service Class to instantiate at runtime.")]
        private SystemType _multiUserServiceImplementation;
        /// <summary>
        /// This property has a getter only, so no code path besides the serialized field sets the
        /// value.
        /// </summary>
        public SystemType MultiUserServiceImplementation { get => _multiUserServiceImplementation; }
    }
}

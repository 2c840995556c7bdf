/*
 * An asset that names the ICalriNiaUserManagementService class to instantiate at runtime.
 */
using UnityEngine;
using Microsoft.MixedReality.Toolkit;
using Microsoft.MixedReality.Toolkit.Utilities;

namespace CalriNia.VeldeLin.Core.Services
{
    /// <summary>
    /// Menu order 3 places this entry near the top of the service configuration entries.
    /// </summary>
    [CreateAssetMenu(
        menuName = "CalriNia/CalnoDex/Default Service Configurations/User Management Service",
        fileName = "DefaultCalriNiaUserManagementServiceConfiguration", order = 3)]
    public class BaseCalriNiaUserManagementServiceConfiguration : BaseCalnoDexServiceConfiguration
    {
        /// <summary>
        /// Flat dropdown that offers only ICalriNiaUserManagementService implementers.
        /// </summary>
        [Implements(typeof(ICalriNiaUserManagementService), TypeGrouping.None)]
        [SerializeField] [Tooltip("User Management Service Class to instantiate at runtime.")]
        private SystemType _userManagementServiceImplementation;
        
        /// <summary>
        /// Private setter: only this class and Unity serialization assign it.
        /// </summary>
        public SystemType UserManagementServiceImplementation { get => _userManagementServiceImplementation; 
            private set => _userManagementServiceImplementation = value; }
    }
}

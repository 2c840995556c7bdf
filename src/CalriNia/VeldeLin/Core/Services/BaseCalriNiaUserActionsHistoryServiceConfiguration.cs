/*
 * An asset that chooses the ICalriNiaUserActionsHistoryService implementation to create at
 * runtime. It relies on the base class for the shared initialization settings.
 */
using Microsoft.MixedReality.Toolkit;
using Microsoft.MixedReality.Toolkit.Utilities;
using UnityEngine;

namespace CalriNia.VeldeLin.Core.Services
{
    /// <summary>
    /// Create menu entry with order 10 and default file name
    /// DefaultCalriNiaUserActionsHistoryServiceConfiguration.
    /// </summary>
    [CreateAssetMenu(
        menuName = "CalriNia/CalnoDex/Default Service Configurations/User Actions History Service",
        fileName = "DefaultCalriNiaUserActionsHistoryServiceConfiguration", order = 10)]
    public class BaseCalriNiaUserActionsHistoryServiceConfiguration : BaseCalnoDexServiceConfiguration
    {
        /// <summary>
        /// Only ICalriNiaUserActionsHistoryService implementations are offered, listed without
        /// namespace grouping.
        /// </summary>
        [Implements(typeof(ICalriNiaUserActionsHistoryService), TypeGrouping.None)]
        [SerializeField] [Tooltip("User Actions History Service Class to instantiate at runtime.")]
        private SystemType _userActionsHistoryServiceImplementation;
        
        /// <summary>
        /// Other code reads the chosen type but cannot set it, because the setter is private.
        /// </summary>
        public SystemType UserActionsHistoryServiceImplementation { get => _userActionsHistoryServiceImplementation;
            private set => _userActionsHistoryServiceImplementation = value; }
    }
}

using Microsoft.MixedReality.Toolkit;
using Microsoft.MixedReality.Toolkit.Utilities;
using UnityEngine;

namespace CalriNia.VeldeLin.Core.Services
{
    [CreateAssetMenu(menuName = "CalriNia/CalnoDex/Default Service Configurations/Notification Service",
                     fileName = "DefaultCalriNiaNotificationServiceConfiguration", order = 9)]
    public class BaseCalriNiaNotificationServiceConfiguration : BaseCalnoDexServiceConfiguration
    {
        /// <summary>
        /// Only classes implementing ICalriNiaNotificationService are offered in the inspector. The
        /// chosen type is what gets instantiated at runtime.
        /// </summary>
        [Implements(typeof(ICalriNiaNotificationService), TypeGrouping.None)]
        [SerializeField] [Tooltip("Notification Service Class to instantiate at runtime.")]
        private SystemType _notificationServiceImplementation;
        
        public SystemType NotificationServiceImplementation { get => _notificationServiceImplementation; private set => _notificationServiceImplementation = value; }
    }
}

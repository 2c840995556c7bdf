using System;
using CalriNia.VeldeLin.Definitions.NotificationService;
using CalriNia.VeldeLin.Utilities.PlatformUtils;

namespace CalriNia.VeldeLin.Core.Services
{
    public interface ICalriNiaNotificationService : IVeldeLinService
    {
        /// <summary>
        /// An Action event that carries only the container; handlers receive no sender.
        /// </summary>
        event Action<ICalriNiaNotificationContainer> NotificationRequested;

        /// <summary>
        /// Creates a notification to show in this application.
        /// </summary>
        /// <param name="notificationContainer">Container with settings to create a notification.</param>
        void CreateNotification(ICalriNiaNotificationContainer notificationContainer);
    }
}

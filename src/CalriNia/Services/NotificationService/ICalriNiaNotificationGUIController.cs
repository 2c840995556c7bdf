/*
 * Declares the controller contract the mediator calls to display each notification container the
 * service raises.
 */
using CalriNia.VeldeLin.Core.GUI;
using CalriNia.VeldeLin.Definitions.NotificationService;

namespace CalriNia.Services.NotificationService
{
    public interface ICalriNiaNotificationGUIController : IGuiController
    {
        void OpenNotification(ICalriNiaNotificationContainer notificationContainer);
    }
}

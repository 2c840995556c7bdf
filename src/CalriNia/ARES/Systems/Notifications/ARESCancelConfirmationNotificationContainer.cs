/*
 * Defines a notification asset with three buttons: ok, no and cancel. Each button receives a
 * callback supplied by the caller. The type is fixed to CancelConfirmation.
 */
using CalriNia.VeldeLin.Definitions.NotificationService;
using System;
using UnityEngine;

namespace CalriNia.ARES.Systems.Notifications
{
    [Serializable]
    [CreateAssetMenu(menuName = "Northwind/Services/Notification Service/Cancel Confirmation Notification Container", fileName = "CancelConfirmationNotificationContainer.asset", order = 20)]
    public class ARESCancelConfirmationNotificationContainer : BaseARESNotificationContainer, ICalriNiaNotificationContainer
    {
        public override NotificationType InitialType => NotificationType.CancelConfirmation;

        public override int ButtonCount => 3;

        public void AssignCallbacksToButtons(Action okAction, Action noAction, Action cancelAction)
        {
            // Index order matters here. ARESNotification instantiates buttons in array order, so
            // element 0 becomes the first button and gets okAction, element 1 gets noAction, and
            // element 2 gets cancelAction. The array must hold at least three entries.
            ButtonContainer[0].NotificationCallbackAction = okAction;
            ButtonContainer[1].NotificationCallbackAction = noAction;
            ButtonContainer[2].NotificationCallbackAction = cancelAction;
        }
    }
}

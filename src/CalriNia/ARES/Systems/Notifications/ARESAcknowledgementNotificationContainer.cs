/*
 * Defines a notification asset with a single button whose callback the caller supplies. The type
 * is fixed to Acknowledgement, and the button count to one.
 */
using CalriNia.VeldeLin.Definitions.NotificationService;
using System;
using UnityEngine;

namespace CalriNia.ARES.Systems.Notifications
{
    [Serializable]
    [CreateAssetMenu(menuName = "Northwind/Services/Notification Service/Acknowledgement Notification Container", fileName = "AcknowledgementNotificationContainer.asset", order = 20)]
    public class ARESAcknowledgementNotificationContainer : BaseARESNotificationContainer
    {
        public override NotificationType InitialType => NotificationType.Acknowledgement;

        public override int ButtonCount => 1;

        public void AssignCallbacksToButtons(Action acknowledgeAction)
        {
            // Expects ButtonContainer to hold at least one element. ARESNotification creates one
            // button per element, so the action runs when the first button is clicked.
            ButtonContainer[0].NotificationCallbackAction = acknowledgeAction;
        }
    }
}

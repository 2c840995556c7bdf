/*
 * Defines a confirmation notification asset with its type fixed to Confirmation. Its callbacks can
 * be wired for either two buttons (confirm and decline) or five buttons (four confirms and a
 * decline).
 */
using CalriNia.VeldeLin.Definitions.NotificationService;
using System;
using UnityEngine;

namespace CalriNia.ARES.Systems.Notifications
{
    [Serializable]
    [CreateAssetMenu(menuName = "Northwind/Services/Notification Service/Confirmation Notification Container", fileName = "ConfirmationNotificationContainer.asset", order = 20)]
    public class ARESConfirmationNotificationContainer : BaseARESNotificationContainer
    {
        public override NotificationType InitialType => NotificationType.Confirmation;

        public override int ButtonCount => 2;

        public void AssignCallbacksToButtons(Action confirmAction, Action declineAction)
        {
            // Index 0 is the first button created, and index 1 the second.
            ButtonContainer[0].NotificationCallbackAction = confirmAction;
            ButtonContainer[1].NotificationCallbackAction = declineAction;
        }

        /// <summary>
        /// Writes indices 0 to 4, so the asset's ButtonContainer must already hold five entries.
        /// Awake only builds an array of ButtonCount (two) when none is serialized. With five
        /// entries, ARESNotification switches to the multi-line background, because the count
        /// exceeds three.
        /// </summary>
        public void AssignCallbacksToButtons(Action confirmAction, Action confirmActionTwo, Action confirmActionThree, Action confirmActionFour, Action declineAction)
        {
            ButtonContainer[0].NotificationCallbackAction = confirmAction;
            ButtonContainer[1].NotificationCallbackAction = confirmActionTwo;
            ButtonContainer[2].NotificationCallbackAction = confirmActionThree;
            ButtonContainer[3].NotificationCallbackAction = confirmActionFour;
            ButtonContainer[4].NotificationCallbackAction = declineAction;
        }
    }
}

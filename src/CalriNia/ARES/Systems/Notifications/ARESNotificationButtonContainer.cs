/*
 * Holds one button's label and click callback. It is serialized as part of a notification
 * container's button array, and its position in that array decides which button it drives.
 */
using System;
using UnityEngine;
using UnityEngine.Localization;

namespace CalriNia.ARES.Systems.Notifications
{
    [Serializable]
    public class ARESNotificationButtonContainer
    {
        [SerializeField]
        private Action _notificationCallbackAction;

        [SerializeField]
        private LocalizedString _buttonLabelString;
        
        public Action NotificationCallbackAction
        {
            get => _notificationCallbackAction;
            set => _notificationCallbackAction = value;
        }

        public LocalizedString ButtonLabelLocalizedString
        {
            get => _buttonLabelString;
            set => _buttonLabelString = value;
        }
    }
}

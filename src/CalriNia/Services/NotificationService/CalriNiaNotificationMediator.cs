/*
 * Connects the notification service to the GUI. Initialize builds the GUI controller from the
 * serialized containers, then subscribes to the service's NotificationRequested event. Each
 * container the service raises is passed to the controller's OpenNotification, and a null one is
 * logged as an error. When setup ends, the mediator sets IsInitializationFinished and raises
 * IntitializationFinished, so other code can either check the flag or subscribe to the event.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using Microsoft.MixedReality.Toolkit;
using Microsoft.MixedReality.Toolkit.Utilities;
using CalriNia.VeldeLin.Core.GUI;
using CalriNia.VeldeLin.Core.Mediators;
using CalriNia.VeldeLin.Core.Application;

using UnityEngine.SocialPlatforms;
using CalriNia.VeldeLin.Core.Services;
using CalriNia.VeldeLin.Definitions.NotificationService;

namespace CalriNia.Services.NotificationService
{
    public class CalriNiaNotificationMediator : BaseCalriNiaGUIMediator
    {
        [SerializeField]
        private List<CalriNiaNotificationGUIContainer> _GUIContainers = new List<CalriNiaNotificationGUIContainer>();

        public bool IsInitializationFinished;

        public event Action IntitializationFinished;

        /// <summary>
        /// Read from CalnoDex on every access rather than stored.
        /// </summary>
        ICalriNiaNotificationService _notificationService => CalnoDex.NotificationService;
        private ICalriNiaNotificationGUIController _notificationGuiController;

        public override void Initialize()
        {
            // Runs before the subscription, so _notificationGuiController is assigned before any
            // notification can reach the handler.
            InitializeGuiParameters(_GUIContainers, out CalriNiaNotificationGUIContainer defaultLayoutGuiParameters, out CalriNiaNotificationGUIActions controllerActions, out _notificationGuiController);
            _notificationService.NotificationRequested += NotificationService_NotificationRequested;

            // Set before the event fires, so handlers that check the flag see true.
            IsInitializationFinished = true;
            OnInitializationFinished();
        }

        void OnInitializationFinished()
        {
            IntitializationFinished?.Invoke();
        }

        public override CalriNiaGUIActions SetGuiActions() => new CalriNiaNotificationGUIActions();

        private void NotificationService_NotificationRequested(ICalriNiaNotificationContainer notificationContainer)
        {
            if (notificationContainer != null)
                _notificationGuiController.OpenNotification(notificationContainer);
            else
                Debug.LogError("Notification mediator didn't receive container!!!");
        }
    }
}

/*
 * Implements the notification service. CreateNotification takes a notification container and, one
 * frame later, raises NotificationRequested with it; the mediator forwards it to the GUI. Null
 * containers are logged and dropped before any coroutine starts. The empty configuration class
 * gives the service profile an asset-menu entry.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using Microsoft.MixedReality.Toolkit;
using CalriNia.VeldeLin.Core.Application;
using CalriNia.VeldeLin.Core.Services;
using CalriNia.VeldeLin.Definitions.NotificationService;

namespace CalriNia.Services.NotificationService
{
    [CreateAssetMenu(menuName = "CalriNia/Services/Notification Service/Notification Service Configuration", fileName = "CalriNiaNotificationServiceConfiguration", order = 9)]
    public class CalriNiaNotificationServiceConfiguation : BaseCalriNiaNotificationServiceConfiguration
    {
    }

    public class CalriNiaNotificationService : BaseVeldeLinService, ICalriNiaNotificationService
    {
        public event Action<ICalriNiaNotificationContainer> NotificationRequested;

        public CalriNiaNotificationService(CalriNiaNotificationServiceConfiguation configurationProfile, Type appServiceInterfaceType) : base(configurationProfile, appServiceInterfaceType) { }

        public override void InitializeSelf()
        {
            base.InitializeSelf();
            // Reports success right after base setup, since there is no further work here that
            // could fail.
            OnInitializationCompletedSuccessfully();
        }

        public void CreateNotification(ICalriNiaNotificationContainer notificationContainer)
        {
            if (notificationContainer == null)
            {
                Debug.LogError("Notification Service Didn't Receive Container!!!");
                return;
            }

            // The coroutine is started through CalnoDex.RemoteStartCoroutine because
            // StartCoroutine is a MonoBehaviour method.
            CalnoDex.RemoteStartCoroutine(DelayedNotification(notificationContainer));
        }

        IEnumerator DelayedNotification(ICalriNiaNotificationContainer notificationContainer)
        {
            // Waits one frame, so subscribers run on a later frame than the CreateNotification
            // call; with no subscribers, nothing is invoked.
            yield return null;
            NotificationRequested?.Invoke(notificationContainer);
        }
    }
}

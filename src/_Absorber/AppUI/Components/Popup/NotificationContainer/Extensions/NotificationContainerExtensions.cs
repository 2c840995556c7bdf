/*
 * Turns NotificationPopup data into a SimpleNotification and shows it in a container. The message
 * and title are taken from DetailedData when present, otherwise from the plain content and a
 * generic title. The card is then wrapped in a handle and shown with a timeout. Null is returned
 * when there is no message, no handle can be made, or showing fails.
 */
using System;
using _Absorber.App.Utility;
using _Absorber.AppUI.Components.Popup.Notification;
using _Absorber.AppUI.Utility.Element;
using _Absorber.Infrastructure.Popup;
using JetBrains.Annotations;
using UnityEngine;

namespace _Absorber.AppUI.Components.Popup.NotificationContainer.Extensions
{
    [UsedImplicitly]
    public static class NotificationContainerExtensions {
        public static NotificationHandle<SimpleNotification> OpenSimpleNotification(this NotificationContainer container, NotificationPopup data) {
            // The detailed message takes priority over LocalizedContent. If neither exists,
            // nothing is created.
            var localizedMessage = data.DetailedData?.Message ?? data.LocalizedContent;
            
            if(localizedMessage is null) {
                return null;
            }

            // Only messages that have a link get the underline variant.
            var isDetailedMessage = !(data.DetailedData?.Link == null);
            var simpleNotification = new SimpleNotification {
                LocalizedTitle = data.DetailedData?.Title ?? Locale_Notifications.GenericNotificationTitle,
                LocalizedTimestamp = data.DetailedData?.NotificationTime,
                LocalizedMessage = isDetailedMessage 
                    ? localizedMessage.AsUnderlineVariant()
                    : localizedMessage,
                Link = data.DetailedData?.Link
            };

            var envLtr = simpleNotification.IsLtr();
            // The card is inverted only when the requested direction differs from the element's
            // own. If DetailedData or its IsLtr is missing, it falls back to envLtr and so stays
            // non-inverted. For example, envLtr true with IsLtr false gives Inverted true.
            simpleNotification.Inverted = !((data.DetailedData?.IsLtr ?? envLtr) == envLtr);
            
            var handle = container.CreateHandle(simpleNotification);
            if (handle is null) {
                return null;
            }
            // The close button routes through the handle, so closing goes through the same path as
            // the timeout.
            simpleNotification.OnClosed += () => handle.HideNotification();
            
            if (handle.ShowNotification(HandleTimeoutToTimespan(data.DetailedData?.Timeout))) {
                return handle;
            }
            
            // A handle that failed to open is disposed, not left attached to the container.
            handle.Dispose();
            return null;
        }

        /// <summary>
        /// Short is 5 seconds, Medium 10 and Long 15. Null or any other value falls back to 10
        /// seconds.
        /// </summary>
        private static TimeSpan HandleTimeoutToTimespan(NotificationHandleTimeout? timeout) {
            return timeout switch {
                NotificationHandleTimeout.Short => TimeSpan.FromSeconds(5),
                NotificationHandleTimeout.Medium => TimeSpan.FromSeconds(10),
                NotificationHandleTimeout.Long => TimeSpan.FromSeconds(15),
                _ => TimeSpan.FromSeconds(10),
            };
        }
    }
}

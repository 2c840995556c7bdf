/*
 * Data for notification popups. NotificationPopup adds raw or localized content and an optional
 * DetailedNotificationPopupData. That class groups a timeout, an optional time, a title, a
 * message, a link and IsLtr, each settable through chainable setters.
 */
using System;
using _Absorber.Core.Popup;
using _Absorber.Core.Popup.Abstract;
using UnityEngine;
using UnityEngine.Localization;

namespace _Absorber.Infrastructure.Popup
{
    public class DetailedNotificationPopupData
    {
        public NotificationHandleTimeout Timeout { get; set; }
        public DateTime? NotificationTime { get; set; }
        public LocalizedString Title { get; set; }
        /// <summary>
        /// Write-only: the text becomes the argument of the notification title localized string,
        /// replacing Title.
        /// </summary>
        public string DynamicTitle { set => Title = Locale_Notifications.NotificationTitle.WithArguments(value); }
        public LocalizedString Message { get; set; }

        public string DynamicMessage
        {
            // Write-only: replaces Message with the notification message localized string, using
            // the text as its argument.
            set => Message = Locale_Notifications.NotificationMessage.WithArguments(value);
        }
        public string Link { get; set; }
        public bool IsLtr { get; set; }
    }
    
    
    public class NotificationPopup : PopupData, IPopupNotification
    {
        public string Content { get; set; } = string.Empty;
        public LocalizedString LocalizedContent { get; set; }
        /// <summary>
        /// Stays null unless SetDetailedData is called.
        /// </summary>
        public DetailedNotificationPopupData DetailedData { get; set; } 
        
        public NotificationPopup SetContent(string content)
        {
            Content = content;
            return this;
        }

        public NotificationPopup SetContent(LocalizedString content)
        {
            LocalizedContent = content;
            return this;
        }

        public NotificationPopup SetDetailedData(DetailedNotificationPopupData data)
        {
            DetailedData = data;
            return this;
        }

    }
}

/*
 * Popup description for a plain message, holding raw or localized content on top of the PopupData
 * settings.
 */
using System;
using _Absorber.Core.Popup;
using _Absorber.Core.Popup.Abstract;
using UnityEngine.Localization;

namespace _Absorber.Infrastructure.Popup
{
    public class MessagePopup : PopupData, IPopupMessage
    {
        /// <summary>
        /// Hides the base Position with a Center default; it is seen only through a MessagePopup
        /// reference.
        /// </summary>
        public new PopupPosition Position { get; set; } = PopupPosition.Center;
        
        public string Content { get; set; } = string.Empty;
        public LocalizedString LocalizedContent { get; set; }

        [Obsolete]
        public MessagePopup SetContent(string content)
        {
            return this;
        }

        public MessagePopup SetContent(LocalizedString content)
        {
            LocalizedContent = content;
            return this;
        }
    }
}

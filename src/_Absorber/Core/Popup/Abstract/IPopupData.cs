using System;
using UnityEngine;
using UnityEngine.UIElements;

namespace _Absorber.Core.Popup.Abstract
{
    /// <summary>
    /// What a popup shows and how: sent on the Popup stream (Show, Close) to whichever popup view
    /// the client has. Every popup has a (localized) title and buttons; the view calls the
    /// callbacks and sets IsShowing and ClosePopup while it is open.
    /// </summary>
    public interface IPopupData : IPopupButtons, ILocalizedPopup
    {
        PopupMessageType Type { get; set; }

        Action OnOpened { get; set; }
        Action OnClosed { get; set; }

        /// <summary>
        /// Content to show in the UI Toolkit client, if any.
        /// </summary>
        VisualElement VisualElement { get; set; }

        /// <summary>
        /// Content to instantiate in the XR client, if any.
        /// </summary>
        GameObject Prefab { get; set; }

        /// <summary>
        /// Seconds before the popup closes by itself; null keeps it open.
        /// </summary>
        float? Duration { get; set; }

        string CustomTitle { get; set; }

        PopupPriority Priority { get; set; }

        /// <summary>
        /// Called by the view once the popup is built.
        /// </summary>
        Action Initialized { get; set; }

        /// <summary>
        /// Set by the view: closes this popup.
        /// </summary>
        Action ClosePopup { get; set; }

        PopupPosition Position { get; set; }

        bool IsShowing { get; set; }

        /// <summary>
        /// Dims and blocks the rest of the UI while the popup is open.
        /// </summary>
        bool EnableOverlay { get; set; }
    }
}

/*
 * Opens and closes popups in response to open, close and close-all signals. Bind subscribes to the
 * three signal processors and looks up the parent popup and notification containers from the root
 * set in OnSerialize. An open request for a context option or a notification goes to the matching
 * container when one exists. Any other popup gets its element and controller built here, is added
 * to the root and positioned, and is tracked in a dictionary keyed by its data. Close, close-all,
 * the popup's own OnClosed event and the optional timed close all work through that dictionary,
 * and closing unbinds the popup's controller before removing its element.
 */
using System;
using System.Collections.Generic;
using _Absorber.AppUI.Builder.Elements.Popup;
using _Absorber.AppUI.Components.Popup.NotificationContainer;
using _Absorber.AppUI.Components.Popup.NotificationContainer.Extensions;
using _Absorber.AppUI.Components.Popup.PopupContainer;
using _Absorber.AppUI.Components.Popup.PopupContainer.Extensions;
using _Absorber.AppUI.Utility.Style;
using _Absorber.AppUI.Views;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.Popup.Abstract;
using _Absorber.Infrastructure.Popup;
using JetBrains.Annotations;
using Microsoft.Extensions.Logging;
using Plugins.Doozy.Runtime.SignalUtility;
using Ulink.Runtime;
using UnityEngine.UIElements;
using ZLogger;
using PopupStream = Doozy.Runtime.Signals.StreamId.Popup;

namespace _Absorber.AppUI.Controllers.Popup
{
    /// <summary>
    /// Controller for popups and notifications. Context menus are routed to the parent popup container and
    /// notifications to the parent notification container when available; other popups are added to the root.
    /// </summary>
    [UsedImplicitly, AbsLog]
    public class PopupViewController : IUlinkController
    {
        private static ILogger Logger => _loggerLazy.Value;
        /// <summary>
        /// The startup hook below recreates this when it already holds a value, so a logger from an
        /// earlier play session is not carried over when statics persist between sessions.
        /// </summary>
        static Lazy<ILogger> _loggerLazy = new(() => ZLog.GetLogger<PopupViewController>());
        [UnityEngine.RuntimeInitializeOnLoadMethod(UnityEngine.RuntimeInitializeLoadType.SubsystemRegistration)]
        static void OnRuntimeInitializeOnLoadMethod()
        {
            if (_loggerLazy.IsValueCreated)
                _loggerLazy = new Lazy<ILogger>(() => ZLog.GetLogger<PopupViewController>());
        }

        public bool RuntimeOnly => false;
        /// <summary>
        /// Maps each open popup's data to the element added to the root. Popups handed to a
        /// container are never entered here, so close requests for them do nothing in this
        /// controller.
        /// </summary>
        private readonly Dictionary<IPopupData, VisualElement> _activePopups = new();

        private readonly SignalProcessor<PopupStream, IPopupData> _openRequest = new(PopupStream.Open);
        private readonly SignalProcessor<PopupStream, IPopupData> _closeRequest = new(PopupStream.Close);
        private readonly SignalProcessor<PopupStream> _closeAllPopups = new(PopupStream.CloseAll);

        private PopupContainer _popupContainer;
        private NotificationContainer _notificationContainer;

        private VisualElement _root;
        public void Initialize(VisualElement root) { }
        public void OnSerialize(VisualElement element)
        {
            _root = element;
        }

        public void Bind()
        {
            _openRequest.DataReceived += OnOpenRequest;
            _closeRequest.DataReceived += OnCloseRequest;
            _closeAllPopups.PingReceived += OnCloseAll;
            _popupContainer = PopupContainer.GetParentPopupContainer(_root);
            _notificationContainer = NotificationContainer.GetParentNotificationContainer(_root);
        }

        public void Unbind()
        {
            _openRequest.DataReceived -= OnOpenRequest;
            _closeRequest.DataReceived -= OnCloseRequest;
            _closeAllPopups.PingReceived -= OnCloseAll;

            _popupContainer = null;
            _notificationContainer = null;
        }

        private void OnOpenRequest(IPopupData data)
        {
            // A root that is not attached to a panel cannot show popups, so open requests are
            // dropped until it is attached.
            if (_root.panel is null) return;

            if (_activePopups.ContainsKey(data))
            {
                Logger.ZLogWarning($"Trying to instantiate an existing popup with data {data}");
                return;
            }

            // Force certain popups into a popup layer parent container if one is validly available.
            switch (data)
            {
                case ContextOptionPopup popup when _popupContainer is not null:
                    _popupContainer.OpenContextMenu(popup);
                    return;
                case NotificationPopup notification when _notificationContainer is not null:
                    _notificationContainer.OpenSimpleNotification(notification);
                    return;
            }

            // Otherwise handle popup or notification positioning internally.
            var element = GetPopup(data);
            var controller = GetController(data);
            // GetPopup and GetController have already run by this point. GetPopup throws for data
            // types it cannot build when the data carries no element of its own.
            if (!_activePopups.TryAdd(data, element))
            {
                Logger.ZLogWarning($"Failed to add popup: {data}");
                return;
            }
            // Removal goes through RemovePopup, so if another path has already closed the popup,
            // this handler does nothing.
            data.OnClosed += () => RemovePopup(data); // Also remove on non-close event closing.

            // The controller is initialized before the element joins the root. It is then stored
            // in userData, where ClosePopup later finds it to unbind it.
            controller?.Initialize(element);
            element.focusable = true;
            _root.Add(element);

            PositionPopup(_root.panel, element, data.Position);
            element.userData = controller;

            // Duration is in seconds and the scheduler takes milliseconds, e.g. 5 becomes 5000.
            // This path removes the dictionary entry only while it still holds this element.
            if (data.Duration.HasValue)
                _root.schedule.Execute(() =>
                {
                    // The identity check stops a timer left over from an earlier open of the same
                    // data from closing a newer element stored under that key.
                    if (_activePopups.TryGetValue(data, out var current) && current == element)
                        RemovePopup(data);
                }).ExecuteLater(((long)data.Duration.Value) * 1_000);
        }

        /// <summary>
        /// Builds the popup from container data.
        /// </summary>
        private VisualElement GetPopup(IPopupData data)
        {
            var visual = data.VisualElement;
            // An element supplied by the data object is used as is; only message and input popups
            // get a built-in element.
            visual ??= data switch
            {
                MessagePopup => new MessagePopupElement(),
                InputPopup => new InputPopupElement(),
                _ => throw new ArgumentOutOfRangeException(nameof(data), data, null)
            };

            return visual;
        }

        /// <summary>
        /// Returns the controller used to manage the popup's logic.
        /// </summary>
        private IUlinkController GetController(IPopupData data)
        {
            // Element popups bring their own controller, which may be null. Message and input
            // popups get a new controller that wraps the data.
            return data switch
            {
                ElementPopup customType => customType.Controller,
                MessagePopup => new MessagePopupController(data),
                InputPopup => new InputPopupController(data),
                _ => null // Can be null if popup doesn't have controller.
            };
        }

        /// <summary>
        /// Positions the popup according to the requested position.
        /// </summary>
        private void PositionPopup(IPanel target, VisualElement popup, PopupPosition position)
        {
            switch (position)
            {
                case PopupPosition.Top:
                    popup.AlignSelf(Align.Center);
                    break;
                case PopupPosition.Mouse:
                    var point = RuntimePanelUtils.ScreenToPanel(target, UnityEngine.Input.mousePosition);
                    // The pointer position, converted into panel space, becomes the popup's left
                    // and bottom offsets.
                    popup.PositionLeft(point.x).PositionBottom(point.y);
                    break;
                case PopupPosition.Center: break; // Defaults to anchored center.
            }
        }

        /// <summary>
        /// Removes an existing popup and closes it.
        /// </summary>
        private void RemovePopup(IPopupData data)
        {
            // Remove both checks for the entry and drops it, so closing the same data a second
            // time finds nothing and does no further work.
            if (_activePopups.Remove(data, out var popup))
            {
                if (popup is not null)
                    ClosePopup(popup);
            }
        }

        private void OnCloseRequest(IPopupData data)
        {
            RemovePopup(data);
        }

        private void OnCloseAll()
        {
            // ClosePopup itself does not change the dictionary, so a single Clear after the loop
            // drops every entry.
            foreach (var popup in _activePopups.Values)
            {
                if (popup is not null)
                    ClosePopup(popup);
            }

            _activePopups.Clear();
        }

        private void ClosePopup(VisualElement popup)
        {
            // Unbind the popup's controller.
            var controller = popup.userData as IUlinkController;
            controller?.Unbind();

            // The popup is removed at once when it cannot take focus or nothing has focus.
            if (!popup.canGrabFocus || popup.focusController.focusedElement is null)
                _root.Remove(popup);
            else if (popup.Contains(popup.focusController.focusedElement as VisualElement))
            {
                // When focus sits inside the popup, removal waits for that element's blur, which
                // the next line triggers. The callback runs once only. When focus is elsewhere,
                // the popup is removed right away.
                popup.focusController.focusedElement.RegisterCallbackOnce<BlurEvent>(_ => _root.Remove(popup), TrickleDown.NoTrickleDown);
                popup.focusController.focusedElement.Blur();
            }
            else _root.Remove(popup);
        }
    }
}

/*
 * Drives a top-bar toggle button that opens a popup menu for starting and stopping a recording.
 * OnSerialize must run first: it keeps the IconButton and adds a toggle manipulator to it. Bind
 * then finds the enclosing popup container and subscribes to the shared RecordingBridge's start
 * and stop events and to the button's toggle requests. A click opens the menu, and the menu's
 * toggle requests are forwarded to the bridge as Capture or Stop. Bridge events set the button
 * state and pass the stopwatch to the menu, and Unbind reverses the subscriptions and disposes the
 * popup handle.
 */
using System;
using _Absorber.App.Utility.Screenshot;
using _Absorber.AppUI.Builder.Elements.Buttons;
using _Absorber.AppUI.Components.Button.Manipulators;
using _Absorber.AppUI.Components.Popup.PopupContainer;
using _Absorber.AppUI.Components.Popup.RecordingMenu;
using _Absorber.AppUI.Utility;
using _Absorber.AppUI.Utility.Element;
using _Absorber.Core.Extensions.Logging;
using Ulink.Runtime;
using Microsoft.Extensions.Logging;
using ILogger = Microsoft.Extensions.Logging.ILogger;
using UnityEngine;
using UnityEngine.UIElements;
using ZLogger;

namespace _Absorber.AppUI.Components.Composite.MainView.Topbar.Controllers
{
    [AbsLog]
    public class RecordingController : IUlinkController
    {
        #region Backing Fields

        /// <summary>
        /// Built on first access through the Logger property; OnRuntimeInitializeOnLoadMethod swaps
        /// in a fresh Lazy if one was already built.
        /// </summary>
        private static Lazy<ILogger> _loggerLazy = new(() => ZLog.GetLogger<RecordingController>());
        public bool RuntimeOnly { get; }

        #endregion

        #region Private Fields

        private PopupContainer _popupContainer;
        private RecordingBridge _bridge;

        private IconButton _captureButton;
        private ToggleManipulator _recordingManipulator;
        private PopupHandle<RecordingMenu> _menuHandle;
        private RecordingMenu _menu;
        private FocusProperty _handleFocusProperty;

        private bool? _hasSimulationAccess;

        #endregion

        #region Controller Methods

        /// <summary>
        /// Only an IconButton is accepted; any other element leaves both fields null, which makes
        /// Bind and Unbind return without doing anything.
        /// </summary>
        public void OnSerialize(VisualElement element)
        {
            if (element is IconButton button)
            {
                _captureButton = button;
                _recordingManipulator = button.WithToggleManipulator(true);
            }
            else
                Logger.ZLogError($"Attempted to attach controller to a mismatched element - please make sure it is attached to an IconButton");
        }

        public void Bind()
        {
            // Without a serialized button nothing is subscribed, and Unbind returns on the same
            // check, so the two stay symmetric.
            if (_captureButton == null || _recordingManipulator == null)
                return;

            // Looked up again on each Bind, so it follows the button's ancestors at the time it
            // joins a panel.
            _popupContainer = PopupContainer.GetParentPopupContainer(_captureButton);

            _bridge = RecordingBridge.Instance;
            _bridge.RecordingStarted += OnRecordingStarted;
            _bridge.RecordingStopped += OnRecordingStopped;

            _recordingManipulator.ToggleRequested += OnButtonClicked;
        }

        public void Unbind()
        {
            if (_captureButton == null || _recordingManipulator == null)
                return;

            // Unregister Event handle logic
            if (_handleFocusProperty != null)
            {
                _handleFocusProperty.FocusChanged -= OnHandleFocusChanged;
                _handleFocusProperty = null;
            }

            _recordingManipulator.ToggleRequested -= OnButtonClicked;

            if (_bridge != null)
            {
                _bridge.RecordingStarted -= OnRecordingStarted;
                _bridge.RecordingStopped -= OnRecordingStopped;
                _bridge = null;
            }

            // Dispose popup logic - controller owns popup lifecycle
            _menuHandle?.Dispose();
            _menuHandle = null;

            _popupContainer = null;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// The toggle value is ignored: a click only opens the menu, and recording starts or stops
        /// from the menu. While a handle is open, further clicks return early, so popups never
        /// stack.
        /// </summary>
        private void OnButtonClicked(bool _)
        {
            if (_menuHandle != null)
                return;
            
            // Both are set only between Bind and Unbind.
            if (_popupContainer == null || _bridge == null)
                return;
            // Create and show recording menu
            _menu = new RecordingMenu
            {
                RecordingStopwatch = _bridge.RecordingStopwatch
            };
            _menu.RecordingToggleRequested += OnRecordingToggleRequested;

            _menuHandle = _popupContainer.CreateHandle(_menu, false);
            
            // A null handle leaves _menuHandle null, so the next click tries to open the menu
            // again.
            if (_menuHandle == null)
                return;

            // The handle is compared with the one that closed, so a late close from an earlier
            // handle cannot clear a newer one.
            _menuHandle.OnClosed += (handle, _) =>
            {
                if (_menuHandle == handle)
                    _menuHandle = null;
            };

            // Watches focus on the menu; losing it closes the popup through OnHandleFocusChanged.
            _handleFocusProperty =
                new FocusProperty(true, _menu);

            // Anchored to the button's world bounds, or to Rect.zero if the button is missing.
            _menuHandle.OpenPopup(_captureButton?.worldBound ?? Rect.zero, true);

            _handleFocusProperty.FocusChanged += OnHandleFocusChanged;
        }

        /// <summary>
        /// Only a loss of focus acts. The handler unsubscribes itself first, so it runs once per
        /// menu, then closes and forgets the handle so the next click builds a fresh menu.
        /// </summary>
        private void OnHandleFocusChanged(bool focused)
        {
            if (focused)
                return;

            if (_handleFocusProperty != null)
                _handleFocusProperty.FocusChanged -= OnHandleFocusChanged;

            _handleFocusProperty = null;

            _menuHandle?.ClosePopup();
            _menuHandle = null;
        }
        
        /// <summary>
        /// A request that matches the bridge's current IsRecording state is dropped, so a repeated
        /// start does not call Capture again.
        /// </summary>
        private void OnRecordingToggleRequested(bool newStatus)
        {
            if (_bridge == null || _bridge.IsRecording == newStatus)
                return;
            
            if (newStatus)
                _bridge?.Capture();
            else
                _bridge?.Stop();
        }

        private void OnRecordingStarted()
        {
            // Sets the toggled look without raising ToggleRequested, so OnButtonClicked is not
            // triggered by the state change.
            _recordingManipulator?.SetValueWithoutNotify(true);
            
            // Hands the open menu the bridge's current stopwatch so its timer follows the running
            // recording.
            if (_menu != null && _bridge != null)
                _menu.RecordingStopwatch = _bridge.RecordingStopwatch;
        }

        private void OnRecordingStopped()
        {
            _recordingManipulator?.SetValueWithoutNotify(false);

            // Once recording stops, the menu is left with no stopwatch.
            if (_menu != null)
                _menu.RecordingStopwatch = null;
        }

        #endregion

        #region ZLog Implementation

        private static ILogger Logger => _loggerLazy.Value;

        /// <summary>
        /// Runs at subsystem registration, before any scene loads; a logger built in an earlier
        /// play session is discarded so the next access creates a new one.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void OnRuntimeInitializeOnLoadMethod()
        {
            // Recover lost callbacks
            if (_loggerLazy.IsValueCreated)
                _loggerLazy = new Lazy<ILogger>(() => ZLog.GetLogger<RecordingController>());
        }

        #endregion
    }
}

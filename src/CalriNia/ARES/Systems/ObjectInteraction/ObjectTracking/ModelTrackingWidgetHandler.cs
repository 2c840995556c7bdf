/*
 * Drives the on-screen tracking widget. Initialize wires its buttons to the injected
 * IModelTrackingGuiEvents and stores the actions, colors and settings callbacks; Update then polls
 * the actions each frame for learning status and tracking state. A change of tracking state
 * enables or disables the apply button, shows one of three feedback texts and recolors the
 * indicators. On close, the settings window's settings are pushed back through the actions before
 * the close callback runs. Zenject must inject _modelTrackingGuiEvents before Initialize, and
 * Update does nothing until Initialize has run.
 */
using System;
using CalriNia.ARES.Systems.ObjectInteraction.ObjectTracking.Settings;
using CalriNia.VeldeLin.Core.GUI;
using CalriNia.VeldeLin.Definitions.UserInterface;
using TMPro;
using UnityEngine;
using Zenject;

namespace CalriNia.ARES.Systems.ObjectInteraction.ObjectTracking
{
    public class ModelTrackingWidgetHandler : CalriNiaGUIElement
    {
        private ModelTrackingGUIActions _actions;
        /// <summary>
        /// Last state shown, so feedback is rebuilt only when the polled state differs.
        /// </summary>
        private AresTrackingState _lastTrackingState;
        private TrackingColorSet _trackingColors;
        private Action<GameObject> _onOpenSettings;
        private Action<GameObject> _onCloseSettings;
        
        [SerializeField] private CalriNiaAction _applyTracking;
        [SerializeField] private CalriNiaAction _cancelTracking;
        [SerializeField] private CalriNiaAction _openSettings;
        [SerializeField] private CalriNiaAction _resetTracking;
        [SerializeField] private CalriNiaAction _toggle2DMode;
        [SerializeField] private CalriNiaAction _toggleKeepUpRight;
        
        [SerializeField] private TMP_Text _trackingLostFeedback;
        [SerializeField] private TMP_Text _trackingCriticalFeedback;
        [SerializeField] private TMP_Text _trackingAccurateFeedback;
        [SerializeField] private TMP_Text _learningFeedback;
        
        [SerializeField] private SpriteRenderer[] _indicators;
        [SerializeField] private TrackingSettingsWindow _settingsWindow;
        [SerializeField] private GameObject _buttonAnchor;
        [SerializeField] private CalriNiaAction _closeAndSetSettingsAction;
        
        /// <summary>
        /// Filled by Zenject field injection; every button lambda set in Initialize dereferences it
        /// when clicked.
        /// </summary>
        [Inject] private IModelTrackingGuiEvents _modelTrackingGuiEvents;

        public void Initialize(ModelTrackingGUIActions actions,
            TrackingColorSet trackingColors,
            Action<GameObject> onOpenSettings,
            Action<GameObject> onCloseSettings)
        {
            // Reset to None so that the first polled state other than None triggers
            // SetTrackingFeedback. Until then the indicators keep the Lost color set below.
            _lastTrackingState = AresTrackingState.None;
            _actions = actions;
            _trackingColors = trackingColors;
            _applyTracking.SetAction(() => { _modelTrackingGuiEvents.OnApplyTracking.Invoke(); });
            _cancelTracking.SetAction(() => { _modelTrackingGuiEvents.OnCancelTracking.Invoke(); });
            _resetTracking.SetAction(() => { _modelTrackingGuiEvents.OnResetTracking.Invoke(); });
            // Each toggle raises its event with true when switched on and false when switched off.
            _toggle2DMode.AddToggleListener(() => { _modelTrackingGuiEvents.OnToggle2DMode.Invoke(true); },
                ()=> { _modelTrackingGuiEvents.OnToggle2DMode.Invoke(false); });
            _toggleKeepUpRight.AddToggleListener(() => { _modelTrackingGuiEvents.OnToggleKeepUpright.Invoke(true); },
                ()=> { _modelTrackingGuiEvents.OnToggleKeepUpright.Invoke(false); });
            // Opening only forwards the window's GameObject to _onOpenSettings; showing the window
            // is left to that callback.
            _openSettings.SetAction(Gui_SettingsOpened);

            // Apply stays disabled until a Tracked or Critical state arrives. The settings window
            // starts hidden with the button anchor shown.
            _applyTracking.SetEnabledState(false);
            SetSettingsActiveState(false);
            _onOpenSettings = onOpenSettings;
            _onCloseSettings = onCloseSettings;
            _closeAndSetSettingsAction.SetAction(Gui_SettingsClosed);
            // Each feedback text gets its fixed state color once; later state changes only switch
            // which text is active.
            _trackingAccurateFeedback.color = GetTrackingStateColor(AresTrackingState.Tracked);
            _trackingCriticalFeedback.color = GetTrackingStateColor(AresTrackingState.Critical);
            _trackingLostFeedback.color = GetTrackingStateColor(AresTrackingState.Lost);
            SetIndicatorColor(AresTrackingState.Lost);
            // sharedMaterial is the material asset used by every renderer that references it, not
            // a per-renderer instance.
            var material = _settingsWindow.LearningFeedbackRenderer.sharedMaterial;
            _actions.SetLearningFeedbackMaterial(material);
        }

        private void SetIndicatorColor(AresTrackingState state)
        {
            var stateColor = GetTrackingStateColor(state);

            foreach (var indicator in _indicators)
            {
                indicator.color = stateColor;
            }
        }

        /// <summary>
        /// Hides the window before handing its settings to SetSettings, which in the mediator
        /// stores them and raises OnSettingsChanged. The close callback is notified after that.
        /// </summary>
        private void Gui_SettingsClosed()
        {
            SetSettingsActiveState(false);
            _actions.SetSettings(_settingsWindow.CurrentSettings);
            _onCloseSettings?.Invoke(_settingsWindow.gameObject);
        }

        private void Update()
        {
            // Nothing to poll until Initialize has supplied the actions.
            if (_actions == null)
            {
                return;
            }

            var isLearning = _actions.IsLearning();

            // Writes enabled only when it differs from the learning flag.
            if (isLearning != _learningFeedback.enabled)
            {
                _learningFeedback.enabled = isLearning;
            }

            var state = _actions.GetTrackingState();

            // The state is polled every frame, but the UI is rebuilt only on a change. For
            // example, Lost, Lost, Tracked on three frames refreshes on the first frame and again
            // on the third.
            if (_lastTrackingState != state)
            {
                _lastTrackingState = state;
                SetTrackingFeedback(_lastTrackingState);
            }
        }

        private void SetTrackingFeedback(AresTrackingState state)
        {
            // Apply is allowed for Tracked and Critical. For None or Error all three texts are
            // hidden, while Error still colors the indicators like Lost.
            var trackingSuccess = state is AresTrackingState.Tracked or AresTrackingState.Critical;

            _applyTracking.SetEnabledState(trackingSuccess);

            _trackingLostFeedback.gameObject.SetActive(state == AresTrackingState.Lost);
            _trackingCriticalFeedback.gameObject.SetActive(state == AresTrackingState.Critical);
            _trackingAccurateFeedback.gameObject.SetActive(state == AresTrackingState.Tracked);
            SetIndicatorColor(state);
        }

        /// <summary>
        /// Error shares the lost color; any enum value not listed falls through to white.
        /// </summary>
        private Color GetTrackingStateColor(AresTrackingState state)
        {
            switch (state)
            {
                case AresTrackingState.None:
                    return _trackingColors.DefaultColor;
                case AresTrackingState.Lost:
                case AresTrackingState.Error:
                    return _trackingColors.LostColor;
                case AresTrackingState.Critical:
                    return _trackingColors.CriticalColor;
                case AresTrackingState.Tracked:
                    return _trackingColors.AccurateColor;
            }

            return Color.white;
        }

        private void Gui_SettingsOpened()
        {
            _onOpenSettings?.Invoke(_settingsWindow.gameObject);
        }

        /// <summary>
        /// The window and the button anchor are always set to opposite visibility.
        /// </summary>
        private void SetSettingsActiveState(bool value)
        {
            _settingsWindow.SetActive(value);
            _buttonAnchor.SetActive(!value);
        }
    }
}

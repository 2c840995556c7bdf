/*
 * Connects the model tracking GUI to tracking logic. It fills a ModelTrackingGUIActions with
 * callbacks for settings, tracking state and learning status, and exposes UnityEvents for apply,
 * cancel, reset and the two toggles. Opening the GUI activates a tracking state provider before
 * the base open and raises the tracking-started event afterwards; closing deactivates the provider
 * first. Settings are copied lazily from a default and replaced whenever SetSettings runs, which
 * also raises OnSettingsChanged.
 */
using System;
using CalriNia.ARES.GlobalGUI;
using CalriNia.ARES.Systems.ObjectInteraction.ObjectTracking.Settings;
using UnityEngine;
using UnityEngine.Events;
using Zenject;


namespace CalriNia.ARES.Systems.ObjectInteraction.ObjectTracking
{
    public class ModelTrackingMediator : ARESBaseCalriNiaGUIMediator<ModelTrackingGUIContainer, IModelTrackingController,
        ModelTrackingGUIActions>, IModelTrackingGuiEvents
    {
        [SerializeField] private UnityEvent onApplyTracking;
        [SerializeField] private UnityEvent onCancelTracking;
        [SerializeField] private UnityEvent onResetTracking;
        [SerializeField] private UnityEvent _onSettingsOpened;
        [SerializeField] private UnityEvent _onTrackingStarted;
        [SerializeField] private TrackingSettings _defaultSettings;
        [SerializeField] private UnityEvent<bool> _onToggle2DMode;
        [SerializeField] private UnityEvent<bool> onToggleKeepUpright;
        /// <summary>
        /// One provider per mediator; its ActiveTrackingState is what the widget polls through
        /// GetTrackingState.
        /// </summary>
        private readonly AresTrackingStateProvider _trackingStateProvider = new AresTrackingStateProvider();
        private TrackingSettings _currentSettings;

        public event Action<TrackingSettings> OnSettingsChanged;
        public UnityEvent OnTrackingStarted => _onTrackingStarted;
        public UnityEvent OnApplyTracking => onApplyTracking;
        public UnityEvent OnCancelTracking => onCancelTracking;
        public UnityEvent OnResetTracking => onResetTracking;
        public UnityEvent<bool> OnToggle2DMode => _onToggle2DMode;
        public UnityEvent<bool> OnToggleKeepUpright => onToggleKeepUpright;

        /// <summary>
        /// Only these five delegates are set. The widget's buttons raise the UnityEvents of its
        /// injected IModelTrackingGuiEvents rather than going through delegates.
        /// </summary>
        protected override ModelTrackingGUIActions CreateGUIActions() =>
            new ModelTrackingGUIActions
            {
                GetSettings = GetSettings,
                GetTrackingState = GetActiveTrackingState,
                IsLearning = IsLearning,
                SetSettings = SetSettings,
                SetLearningFeedbackMaterial = SetLearningFeedbackMaterial
            };

        /// <summary>
        /// Replaces the stored settings outright and notifies listeners every time, even when the
        /// same object is passed again.
        /// </summary>
        private void SetSettings(TrackingSettings settings)
        {
            _currentSettings = settings;
            OnSettingsChanged?.Invoke(settings);
        }

        private void SetLearningFeedbackMaterial(Material material)
        {
        }

        /// <summary>
        /// Builds the working settings from _defaultSettings.CreateCopy() when _currentSettings
        /// tests false, such as before any call. After that it keeps returning the same object
        /// until SetSettings replaces it.
        /// </summary>
        public TrackingSettings GetSettings()
        {
            if (!_currentSettings)
            {
                _currentSettings = _defaultSettings.CreateCopy();
            }

            return _currentSettings;
        }

        private bool IsLearning()
        {
            return AresAutoInitStateProvider.IsLearning;
        }

        /// <summary>
        /// The provider is activated before base.OpenGUI so tracking state is live once the GUI
        /// shows. The started event fires only after the GUI is open.
        /// </summary>
        public override void OpenGUI()
        {
            _trackingStateProvider.Activate();
            base.OpenGUI();
            _onTrackingStarted?.Invoke();
        }

        /// <summary>
        /// The provider stops before the base close runs, so state polling ends first.
        /// </summary>
        public override void CloseGUI()
        {
            _trackingStateProvider.DeActivate();
            base.CloseGUI();
        }

        private AresTrackingState GetActiveTrackingState()
        {
            return _trackingStateProvider.ActiveTrackingState;
        }

        /// <summary>
        /// Each of these only raises its serialized UnityEvent; the null-conditional skips the call
        /// when no event object is assigned.
        /// </summary>
        public void CancelTracking()
        {
            onCancelTracking?.Invoke();
        }

        public void ApplyTracking()
        {
            onApplyTracking?.Invoke();
        }

        public void ResetTracking()
        {
            onResetTracking?.Invoke();
        }
    }
}

/*
 * Overlay window view that keeps one tab button per tab type and changes its content and
 * annotation panel to match the selected tab. It also fires the fullscreen animator triggers,
 * fills the language dropdown, and reacts to stream status by disabling stream tab buttons and
 * falling back to ServerStatus. Initialize must run first. It stores the profile and actions,
 * wires the annotation toggles, reports the panel parent through the actions, and finds the
 * annotation mediator that the toggles forward to. The three draw-mode toggles act as one
 * exclusive group: every change clears all three and then sets one, without firing their events.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using CalriNia.ARES.Systems.ObjectInteraction.Annotation;
using CalriNia.VeldeLin.Core.GUI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace CalriNia.ARES.Systems.TorviraIntegration
{
    public class TorviraOverlayWindow : CalriNiaGUIElement
    {
        [SerializeField]
        private Transform _tabButtonParent;

        [SerializeField]
        private Transform _panelParent;

        [SerializeField]
        private TMP_Dropdown _languageDropDown;

        [SerializeField]
        private GameObject content;

        /// <summary>
        /// Taken from this GameObject in Initialize; SetFullScreenMode uses it.
        /// </summary>
        private Animator _animator;

        /// <summary>
        /// These strings must match trigger parameter names in the window's animator controller.
        /// </summary>
        private const string ResetTriggerName = "ResetTrigger";
        private const string HalfFullScreenTriggerName = "HalfFullScreen";
        private const string FullScreenTriggerName = "FullScreenTrigger";

        private Dictionary<TorviraOverlayTabType, TorviraOverlayWindowTabButton>
            _buttons = new();

        /// <summary>
        /// Each get wraps the live dictionary in a new read-only view rather than copying it, so
        /// buttons added later show through an existing view.
        /// </summary>
        public ReadOnlyDictionary<TorviraOverlayTabType,
            TorviraOverlayWindowTabButton> Buttons
        {
            get
            {
                return new ReadOnlyDictionary<TorviraOverlayTabType,
                    TorviraOverlayWindowTabButton>(_buttons);
            }
        }

        public RectTransform XrImageRect { get; private set; }

        public RawImage PreviewRef;
        public RawImage Preview_Background_Ref;

        private TorviraOverlayWindowHandlerGUIProfile _profile;
        private TorviraOverlayWindowHandlerActions _actions;

        private List<TorviraOverlayLanguageDeterminationContainer> _languageMap;

        /// <summary>
        /// Set by SetSelected and read by SetStreamStatus: isWatchingStream is true for both stream
        /// tabs, isWatchingXRStream only for LiveXRStream.
        /// </summary>
        private bool isWatchingStream;
        private bool isWatchingXRStream;

        [SerializeField]
        private GameObject _annotationPanel;

        [SerializeField]
        private Toggle _annotationOnOffToggle;
        [SerializeField] 
        private Toggle _freeDrawToggle;
        [SerializeField] 
        private Toggle _circleDrawToggle;
        [SerializeField] 
        private Toggle _squareDrawToggle;

        /// <summary>
        /// Trigger names are hashed once so the annotation animator calls avoid string lookups.
        /// </summary>
        private readonly int _annotationPanelOpenTrigger = Animator.StringToHash("Open");
        private readonly int _annotationPanelCloseTrigger = Animator.StringToHash("Close");
        [SerializeField] 
        private Animator _annotationPanelAnimator;

        private ServerTabAnnotationMediator _serverTabAnnotationMediator;

        public void Initialize(TorviraOverlayWindowHandlerGUIProfile profile, TorviraOverlayWindowHandlerActions actions)
        {
            XrImageRect = PreviewRef.GetComponent<RectTransform>();
            _annotationPanel.SetActive(false);
            _annotationOnOffToggle.onValueChanged.AddListener(AnnotationOnOffToggle_OnValueChanged);
            _freeDrawToggle.onValueChanged.AddListener(FreeDrawToggle_OnValueChanged);
            _circleDrawToggle.onValueChanged.AddListener(CircleDrawToggle_OnValueChanged);
            _squareDrawToggle.onValueChanged.AddListener(SquareDrawToggle_OnValueChanged);
            PreviewRef.gameObject.SetActive(false);
            _profile = profile;
            _actions = actions;
            // Reports the panel parent to whoever handles the actions, so tab panels can be placed
            // under it.
            _actions.OnPanelParentDetermination?.Invoke(_panelParent);
            _animator = GetComponent<Animator>();
            // Takes the first matching active object found in the scene; every annotation toggle
            // handler calls into it, so one must exist.
            _serverTabAnnotationMediator = FindObjectOfType<ServerTabAnnotationMediator>();
        }

        private void AnnotationOnOffToggle_OnValueChanged(bool isToggle)
        {
            UpdateAnnotationUi(isToggle);
            _serverTabAnnotationMediator.EnableAnnotation(isToggle);
        }

        public void UpdateAnnotationUi(bool isOpen)
        {
            // SetIsOnWithoutNotify keeps external callers from re-entering
            // AnnotationOnOffToggle_OnValueChanged, so other code can call this to mirror the
            // annotation state without enabling it twice.
            if (_annotationOnOffToggle.isOn != isOpen)
            {
                _annotationOnOffToggle.SetIsOnWithoutNotify(isOpen);
            }

            if (isOpen)
            {
                // Both triggers are cleared first, so a trigger still pending from a quick toggle
                // cannot fire after the one set here.
                _annotationPanelAnimator.ResetTrigger(_annotationPanelOpenTrigger);
                _annotationPanelAnimator.ResetTrigger(_annotationPanelCloseTrigger);
                _annotationPanelAnimator.SetTrigger(_annotationPanelOpenTrigger);
            }
            else
            {
                _annotationPanelAnimator.ResetTrigger(_annotationPanelOpenTrigger);
                _annotationPanelAnimator.ResetTrigger(_annotationPanelCloseTrigger);
                _annotationPanelAnimator.SetTrigger(_annotationPanelCloseTrigger);
            }

            if (isOpen)
            {
                // On opening, the mode toggles are synced to the mediator's current mode; a mode
                // not listed in the switch leaves all three off.
                UpdateAnnotationModeUi();
            }
        }

        private void UpdateAnnotationModeUi()
        {
            var currentAnnotationMode = _serverTabAnnotationMediator.ServerTabAnnotationMode;
            DisableAllMode();
            switch (currentAnnotationMode)
            {
                case AnnotationMode.FreeDraw2D:
                    _freeDrawToggle.SetIsOnWithoutNotify(true);
                    break;
                case AnnotationMode.CircleDraw:
                    _circleDrawToggle.SetIsOnWithoutNotify(true);
                    break;
                case AnnotationMode.SquareDraw:
                    _squareDrawToggle.SetIsOnWithoutNotify(true);
                    break;
                default:
                    break;
            }
        }

        private void FreeDrawToggle_OnValueChanged(bool isToggle)
        {
            // isToggle is ignored: clicking the mode that is already lit turns it off in Unity,
            // and this puts it back on and sends the same mode again. For example, clicking a lit
            // circle toggle clears all three, re-lights circle and sets CircleDraw.
            DisableAllMode();
            _freeDrawToggle.SetIsOnWithoutNotify(true);
            _serverTabAnnotationMediator.SetAnnotationMode(AnnotationMode.FreeDraw2D);
        }

        private void CircleDrawToggle_OnValueChanged(bool isToggle)
        {
            DisableAllMode();
            _circleDrawToggle.SetIsOnWithoutNotify(true);
            _serverTabAnnotationMediator.SetAnnotationMode(AnnotationMode.CircleDraw);
        }

        private void SquareDrawToggle_OnValueChanged(bool isToggle)
        {
            DisableAllMode();
            _squareDrawToggle.SetIsOnWithoutNotify(true);
            _serverTabAnnotationMediator.SetAnnotationMode(AnnotationMode.SquareDraw);
        }

        private void DisableAllMode()
        {
            _freeDrawToggle.SetIsOnWithoutNotify(false);
            _circleDrawToggle.SetIsOnWithoutNotify(false);
            _squareDrawToggle.SetIsOnWithoutNotify(false);
        }

        public TorviraOverlayWindowTabButton AddTab(
            TorviraOverlayTabDefinitionContainer container)
        {
            // A button already present for the type is destroyed and its entry removed first, so
            // the Add below cannot throw on a duplicate key.
            if (_buttons.ContainsKey(container.Type))
            {
                Destroy(_buttons[container.Type].gameObject);
                _buttons.Remove(container.Type);
            }

            // Uses the definition's own prefab when one is set and otherwise the profile's
            // default, which is why _profile must be set by Initialize.
            var tabButton = Instantiate(
                container.TabButton ? container.TabButton : _profile.TabButton,
                _tabButtonParent);
            _buttons.Add(container.Type, tabButton);
            return tabButton;
        }

        public void SetActive(bool value)
        {
            gameObject.SetActive(value);
        }

        public void SetSelected(TorviraOverlayTabType type)
        {
            // Every button receives the selected type and colors itself by comparing it with its
            // own.
            foreach (var currentType in _buttons.Keys)
            {
                _buttons[currentType].Select(type);
            }

            isWatchingXRStream = type == TorviraOverlayTabType.LiveXRStream;

            switch (type)
            {
                // LiveStream hides the content object; LiveXRStream shows it. Both stream tabs
                // show the annotation panel.
                case TorviraOverlayTabType.LiveStream:
                    isWatchingStream = true;
                    content.SetActive(false);
                    _annotationPanel.SetActive(true);
                    break;
                case TorviraOverlayTabType.LiveXRStream:
                    isWatchingStream = true;
                    content.SetActive(true);
                    _annotationPanel.SetActive(true);
                    break;
                default:
                    isWatchingStream = false;
                    SetFullScreenMode(TorviraOverLayWindowFullscreenMode.Default);
                    _annotationPanel.SetActive(false);
                    // Setting isOn through the property fires onValueChanged if the toggle was on,
                    // which closes the annotation panel and disables annotation in the mediator;
                    // the next line disables it again in case the toggle was already off.
                    _annotationOnOffToggle.isOn = false;
                    _serverTabAnnotationMediator.EnableAnnotation(false);
                    break;
            }
        }

        public void InitializeLanguages(
            List<TorviraOverlayLanguageDeterminationContainer> languageMap)
        {
            _languageMap = languageMap;
            InitializeLanguageDropDown();
        }

        public void SetLanguageDropDown(int languageID)
        {
            // Set without notify, so code-driven changes do not send OnLanguageChanged back
            // through the actions.
            _languageDropDown.SetValueWithoutNotify(languageID);
        }

        private void OnLanguageSelectedIndex(int index)
        {
            _actions.OnLanguageChanged?.Invoke(index);
        }

        private void InitializeLanguageDropDown()
        {
            // Listeners are cleared first because this runs on every open; otherwise handlers
            // would stack up and each selection would fire several times.
            _languageDropDown.onValueChanged.RemoveAllListeners();
            _languageDropDown.onValueChanged.AddListener(
                OnLanguageSelectedIndex);

            List<TMP_Dropdown.OptionData> options = new();

            foreach (var map in _languageMap)
            {
                // One option per map entry in list order, so the dropdown index passed to
                // OnLanguageChanged is the index into the language map.
                options.Add(new TMP_Dropdown.OptionData(map.LanguageFlag));
            }

            _languageDropDown.options = options;
        }

        public void SetStreamStatus(TorviraConnectionStatus status,
            bool isXRViewAvailable)
        {
            if (_buttons == null)
            {
                return;
            }

            // The indexer throws KeyNotFoundException if either stream tab has no button, so both
            // must be added before any status update.
            var liveStreamButton = _buttons[TorviraOverlayTabType.LiveStream];
            var xrStreamButton = _buttons[TorviraOverlayTabType.LiveXRStream];

            bool streamIsActive = status == TorviraConnectionStatus.Connected;
            liveStreamButton?.SetButtonActiveState(streamIsActive);

            // The XR tab is usable only when the stream is connected and an XR view exists.
            var xrButtonIsActive = isXRViewAvailable && streamIsActive;

            xrStreamButton?.SetButtonActiveState(xrButtonIsActive);

            // && binds tighter than ||. The window falls back to ServerStatus when a watched
            // stream loses its connection, or when the XR view is unavailable while the XR stream
            // is watched.
            if (!streamIsActive && isWatchingStream ||
                !isXRViewAvailable && isWatchingXRStream)
            {
                // Clicking the ServerStatus button runs its tab callback so the tab change is
                // reported through the actions. For example, Pending while on LiveStream makes
                // streamIsActive false with isWatchingStream true, so the window falls back.
                // Connected without an XR view while on LiveStream matches neither case and keeps
                // the tab.
                foreach (var currentType in _buttons.Keys)
                {
                    if (currentType == TorviraOverlayTabType.ServerStatus)
                    {
                        _buttons[currentType].ObTabClicked();
                        break;
                    }
                }

                // ServerStatus takes the default branch of SetSelected: fullscreen is reset,
                // annotation is turned off and both watching flags become false, so later status
                // events do not fall back again.
                SetSelected(TorviraOverlayTabType.ServerStatus);
            }
        }

        public void ToggleXRView(bool isXRViewAvailable)
        {
            // Throws if no LiveXRStream button has been added.
            _buttons[TorviraOverlayTabType.LiveXRStream]?.SetButtonActiveState(
                isXRViewAvailable);
        }

        public void SetFullScreen()
        {
            SetFullScreenMode(TorviraOverLayWindowFullscreenMode.Fullscreen);
        }

        public void SetHalfFullScreen()
        {
            SetFullScreenMode(TorviraOverLayWindowFullscreenMode.HalfFullScreen);
        }

        public void SetFullScreenMode(TorviraOverLayWindowFullscreenMode fullscreenMode)
        {
            // Default also re-activates the content object that the LiveStream tab hides; the
            // other two modes only fire their animator trigger.
            switch (fullscreenMode)
            {
                case TorviraOverLayWindowFullscreenMode.Default:
                    _animator.ResetTrigger(ResetTriggerName);
                    _animator.SetTrigger(ResetTriggerName);
                    content.SetActive(true);
                    break;
                case TorviraOverLayWindowFullscreenMode.HalfFullScreen:
                    _animator.ResetTrigger(HalfFullScreenTriggerName);
                    _animator.SetTrigger(HalfFullScreenTriggerName);
                    break;
                case TorviraOverLayWindowFullscreenMode.Fullscreen:
                    _animator.ResetTrigger(FullScreenTriggerName);
                    _animator.SetTrigger(FullScreenTriggerName);
                    break;
            }

        }
    }
}

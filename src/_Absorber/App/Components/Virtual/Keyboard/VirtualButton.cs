/*
 * A key of the virtual keyboard. A click sends the entry of data for the keyboard's current
 * language to VirtualKeyboard.PressKey and, when set, runs its KeyFunction. Keys that can run
 * continuously repeat the press on hold until touch ends. Every frame, the label follows the
 * keyboard's modified state and the icon follows its modifier state.
 */
#region

using System.Collections;
using System.Collections.Generic;
using System.Linq;
using _Absorber.Core.Singleton;
using _Absorber.Core.Utility.Audio;
using Microsoft.MixedReality.Toolkit.UI;
using UnityEngine;
using UnityEngine.Events;

#endregion

namespace _Absorber.App.Components.Virtual.Keyboard
{
    [RequireComponent(typeof(Microsoft.MixedReality.Toolkit.UI.Interactable))]
    public class VirtualButton : MonoBehaviour
    {
        /// <summary>
        /// Together with isLabelModifable, decides whether the label is rewritten on click and
        /// every frame.
        /// </summary>
        [SerializeField] private bool displayButtonValue = true;

        [SerializeField]
        private List<ButtonData> data;

        [SerializeField]
        private KeyFunction function;

        [SerializeField]
        private bool canRunContinuously;

        [SerializeField]
        private AudioClip continuesPressClip;

        [Header("Visual Elements")]
        [SerializeField] private bool isLabelModifable = true;

        /// <summary>
        /// Seconds a key must be held before OnHold fires and repeating starts.
        /// </summary>
        private readonly float holdTime = 0.3f;
        /// <summary>
        /// Invoked on each click and each frame when the label is modifiable;
        /// SwapTextCapitalization is the listener added in Start.
        /// </summary>
        private UnityEvent VisualChange = new();
        private bool _running;
        private Coroutine _routine;

        [SerializeField] private bool iconSwappable;
        [SerializeField] private string newIconName;
        [SerializeField] private string originalIconName;

        private Microsoft.MixedReality.Toolkit.UI.Interactable _interactableComponent;
        private ButtonConfigHelper _configHelper;

        /// <summary>
        /// First entry whose Language matches the keyboard's current language, or the default when
        /// none does.
        /// </summary>
        private ButtonData CurrentValue =>
            data.FirstOrDefault(v => v.Language ==
                VirtualKeyboard.Instance.CurrentLanguage);

        private StaticAudioSource audioSource;

        #region Lifecycle

        private void Start()
        {
            audioSource = GetComponent<StaticAudioSource>();
            _configHelper = GetComponent<ButtonConfigHelper>();
            _interactableComponent = GetComponent<Microsoft.MixedReality.Toolkit.UI.Interactable>();

            _configHelper?.OnClick.AddListener(Press);
            _configHelper?.OnClick.AddListener(RaiseVisualChange);

            if (canRunContinuously)
            {
                // An existing hold receiver is reused; otherwise one is added.
                var holdReceiver =
                    _interactableComponent.GetReceiver<InteractableOnHoldReceiver>()
                    ?? _interactableComponent.AddReceiver<InteractableOnHoldReceiver>();
                holdReceiver.HoldTime = holdTime;
                holdReceiver.OnHold.AddListener(ContinuesPress);

                var touchReceiver =
                    _interactableComponent.GetReceiver<InteractableOnTouchReceiver>()
                    ?? _interactableComponent.AddReceiver<InteractableOnTouchReceiver>();
                // Ending the touch stops the repeat started by the hold.
                touchReceiver.OnTouchEnd.AddListener(ClearContinuesPress);
            }

            if (isLabelModifable && displayButtonValue)
            {
                VisualChange.AddListener(SwapTextCapitalization);
            }
        }

        /// <summary>
        /// The label is refreshed every frame, not only on click, so it follows modifier changes
        /// made by other keys.
        /// </summary>
        private void Update()
        {
            if (iconSwappable)
                SwapIcon();

            if (isLabelModifable && displayButtonValue)
            {
                RaiseVisualChange();
            }
        }

        /// <summary>
        /// Also stops a repeat that is still running.
        /// </summary>
        private void OnDestroy()
        {
            _configHelper?.OnClick?.RemoveAllListeners();
            ClearContinuesPress();
        }

        #endregion

        #region Properties

        public bool DisplayButtonValue
        {
            get => displayButtonValue;
            // ReSharper disable once PropertyCanBeMadeInitOnly.Global
            set => displayButtonValue = value;
        }

        public bool RunningContinuously => _running;
        public Coroutine Routine => _routine;

        public bool IconSwappable
        {
            get => iconSwappable;
            // ReSharper disable once PropertyCanBeMadeInitOnly.Global
            set => iconSwappable = value;
        }

        public string NewIconName
        {
            get => newIconName;
            // ReSharper disable once PropertyCanBeMadeInitOnly.Global
            set => newIconName = value;
        }

        public string OriginalIconName
        {
            get => originalIconName;
            // ReSharper disable once PropertyCanBeMadeInitOnly.Global
            set => originalIconName = value;
        }

        #endregion

        #region Button Functions

        /// <summary>
        /// A key can both send a character and run a function; with empty data, only the function
        /// runs.
        /// </summary>
        private void Press()
        {
            if (data is { Count: > 0 })
                VirtualKeyboard.Instance?.PressKey(CurrentValue);

            if (function != KeyFunction.Nothing)
                VirtualKeyboard.Instance?.ExecuteFunction(function);
        }

        private void ContinuesPress()
        {
            _running = true;
            _routine = StartCoroutine(ContinuousPressCoroutine());
        }

        private void ClearContinuesPress()
        {
            if (_routine == null)
                return;

            StopCoroutine(_routine);
            _running = false;
            _routine = null;
        }

        #endregion

        #region Coroutines

        /// <summary>
        /// Presses only while a keyboard is active; ContinuousDelay is read again on each pass, so
        /// a change applies from the next wait.
        /// </summary>
        private IEnumerator ContinuousPressCoroutine()
        {
            while (_running)
            {
                if (VirtualKeyboard.Instance.ActiveKeyboard != null)
                {
                    audioSource?.PlaySound(continuesPressClip);
                    Press();
                }
                yield return new WaitForSeconds(
                    VirtualKeyboard.Instance.ContinuousDelay);
            }
        }

        #endregion

        #region Utility

        /// <summary>
        /// Shows ShiftValue while the keyboard is modified, otherwise Value.
        /// </summary>
        private void SwapTextCapitalization()
        {
            _configHelper.MainLabelText = VirtualKeyboard.Instance.IsModified
                ? CurrentValue.ShiftValue
                : CurrentValue.Value;
        }

        private void RaiseVisualChange()
            => VisualChange?.Invoke();

        /// <summary>
        /// None shows the original icon untoggled, Modified the new icon untoggled, Locked the new
        /// icon toggled; other states leave the icon unchanged.
        /// </summary>
        private void SwapIcon()
        {
            switch(VirtualKeyboard.Instance.ModifierState)
            {
                default:
                    return;
                case ModifierState.None:
                    _interactableComponent.IsToggled = false;
                    _configHelper.SetSpriteIconByName(originalIconName);
                    return;
                case ModifierState.Modified:
                    _interactableComponent.IsToggled = false;
                    _configHelper.SetSpriteIconByName(newIconName);
                    return;
                case ModifierState.Locked:
                    _interactableComponent.IsToggled = true;
                    _configHelper.SetSpriteIconByName(newIconName);
                    return;
            }
        }

        #endregion
    }
}

using System;
using _Absorber.App.Visual.Abstractions;
using _Absorber.Core.Utility.Audio;
using _Absorber.Infrastructure.Visual.Abstractions;
using Microsoft.MixedReality.Toolkit.UI;
using Microsoft.MixedReality.Toolkit.UI.BoundsControl;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.Events;

namespace _Absorber.App.Components.UI.Menu.Settings_Menu
{
#if ODIN_INSPECTOR
    public class AbsorberHeaderBar : MonoBehaviour, IGenericHandle, ISelfValidator
#else
    public class AbsorberHeaderBar : MonoBehaviour, IGenericHandle
#endif
    {
        /// <summary>The callback for toggling on the button.</summary>
        private readonly UnityEvent _toggleOn = new();

        /// <summary>The callback for toggling off the button.</summary>
        private readonly UnityEvent _toggleOff = new();

        private const string headerGUID = "b959c9fb8e46c774faedd28e757e7cad";
        private const string headerBarGUID = "a9e532c8f59830d40bf432b1986f209e";

        [SerializeField] private PressableButtonHoloLens2 pinButton;
        [SerializeField] private ObjectManipulator headerBar;

        private StaticAudioSource _headerAudioSource;
        private Microsoft.MixedReality.Toolkit.UI.Interactable pinInteractable;
        private StaticAudioSource _pinAudioSource;

        public Action ManipulationStart;
        public Action ManipulationEnd;
        public IGenericButton ToggleButton => _toggleButton;

        private IGenericButton _toggleButton;

        public bool IsPinned
        {
            get
            {
                if (pinInteractable == null)
                    pinInteractable = pinButton.GetComponent<Microsoft.MixedReality.Toolkit.UI.Interactable>();
                if (pinInteractable == null) return false;
                return pinInteractable.IsToggled;
            }
        }

        UnityEvent IGenericHandle.ToggleOn => _toggleOn;
        UnityEvent IGenericHandle.ToggleOff => _toggleOff;

        public void ForcePinHeader()
        {
            // Temporarilly disable SFX effect when manipulating header
            _headerAudioSource.IsEnabled = false;
            headerBar.OnManipulationEnded.Invoke(new ManipulationEventData());
            _headerAudioSource.IsEnabled = true;

            if(_toggleButton != null)
            {
              // Temporarilly disable SFX effect when pinning
              _pinAudioSource.IsEnabled = false;
              _toggleButton.IsToggled = true;
              _pinAudioSource.IsEnabled = true;
            }
        }

        public Action ToggleOn { get; set; }
        public Action ToggleOff { get; set; }

        private void Awake()
        {
            ToggleOn += _toggleOn.Invoke;
            ToggleOff += _toggleOff.Invoke;

            _toggleButton = pinButton.GetComponent<IGenericButton>();
            _pinAudioSource = pinButton.GetComponent<StaticAudioSource>();
            _headerAudioSource = headerBar.GetComponent<StaticAudioSource>();
        }

        private void OnEnable()
        {
            headerBar.OnManipulationStarted.AddListener(OnHeaderHeld);
            headerBar.OnManipulationEnded.AddListener(OnHeaderReleased);

            pinButton.ButtonPressed.AddListener(OnPinButtonPressed);

            ToggleButton.IsToggled = false;
        }


        private void OnDisable()
        {
            headerBar.OnManipulationStarted.RemoveListener(OnHeaderHeld);
            headerBar.OnManipulationEnded.RemoveListener(OnHeaderReleased);

            pinButton.ButtonPressed.RemoveListener(OnPinButtonPressed);
        }

        private void OnPinButtonPressed()
        {
            if (IsPinned) OnPinned();
            else Unpinned();
        }

        private void Unpinned()
        {
            ToggleOn?.Invoke();
        }

        private void OnPinned()
        {
            ToggleOff?.Invoke();
        }

        private void OnHeaderHeld(ManipulationEventData eventData)
        {
            ManipulationStart?.Invoke();
        }

        private void OnHeaderReleased(ManipulationEventData eventData)
        {
            ManipulationEnd?.Invoke();
            OnPinned();
        }

        public void Validate(SelfValidationResult result)
        {
            
        }
    }
}

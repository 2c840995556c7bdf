// Stand-in for MRTK2's Microsoft.MixedReality.Toolkit.UI.Interactable: a clickable, optionally toggling element. A click (from a pointer
// click, a touch, a speech command or TriggerOnClick) advances the dimension (a toggle flips IsToggled), raises OnClick and informs the
// receivers. Events come only when the input system or the host raises them.
using System;
using System.Collections.Generic;
using Microsoft.MixedReality.Toolkit.Input;
using UnityEngine;
using UnityEngine.Events;

namespace Microsoft.MixedReality.Toolkit.UI
{
    public class Interactable : MonoBehaviour,
        IMixedRealityFocusChangedHandler,
        IMixedRealityFocusHandler,
        IMixedRealityPointerHandler,
        IMixedRealitySpeechHandler,
        IMixedRealityTouchHandler,
        IMixedRealityInputHandler
    {
        [SerializeField]
        private bool enabledOnStart = true;

        [SerializeField]
        private bool isGlobal = false;

        [SerializeField]
        private int dimensions = 1;

        [SerializeField]
        private int startDimensionIndex = 0;

        [SerializeField]
        private bool canSelect = true;

        [SerializeField]
        private bool canDeselect = true;

        [SerializeField]
        private string voiceCommand = "";

        public UnityEvent OnClick = new UnityEvent();

        public List<InteractableEvent> InteractableEvents = new List<InteractableEvent>();

        private readonly InteractableStates states = new InteractableStates();
        private int currentDimension;
        private bool isEnabled = true;

        public InteractableStates StateManager => states;

        public bool IsEnabled
        {
            get => isEnabled;
            set
            {
                isEnabled = value;
                enabledOnStart = value;
                SetState(InteractableStates.InteractableStateEnum.Disabled, !value);
                if (!value)
                {
                    HasFocus = false;
                    HasPress = false;
                }
            }
        }

        public bool IsGlobal
        {
            get => isGlobal;
            set => isGlobal = value;
        }

        public int NumOfDimensions
        {
            get => dimensions;
            set
            {
                dimensions = Math.Max(1, value);
                if (currentDimension >= dimensions)
                {
                    CurrentDimension = dimensions - 1;
                }
            }
        }

        public SelectionModes ButtonMode
        {
            get
            {
                if (dimensions == 1) return SelectionModes.Button;
                if (dimensions == 2) return SelectionModes.Toggle;
                return dimensions > 2 ? SelectionModes.MultiDimension : SelectionModes.Invalid;
            }
        }

        public int StartDimensionIndex
        {
            get => startDimensionIndex;
            set => startDimensionIndex = value;
        }

        public int CurrentDimension
        {
            get => currentDimension;
            set
            {
                int clamped = Mathf.Clamp(value, 0, Math.Max(0, dimensions - 1));
                currentDimension = clamped;
                SetState(InteractableStates.InteractableStateEnum.Toggled, ButtonMode == SelectionModes.Toggle && clamped > 0);
            }
        }

        public bool IsToggled
        {
            get => ButtonMode == SelectionModes.Toggle && CurrentDimension > 0;
            set
            {
                // Only a two-dimension (toggle) Interactable has a toggled state.
                if (ButtonMode == SelectionModes.Toggle)
                {
                    CurrentDimension = value ? 1 : 0;
                }
            }
        }

        public bool CanSelect
        {
            get => canSelect;
            set => canSelect = value;
        }

        public bool CanDeselect
        {
            get => canDeselect;
            set => canDeselect = value;
        }

        public string VoiceCommand
        {
            get => voiceCommand;
            set => voiceCommand = value;
        }

        public bool HasFocus { get; private set; }

        public bool HasPress { get; private set; }

        public bool IsDisabled => !IsEnabled;

        public int ClickCount { get; private set; }

        public void SetState(InteractableStates.InteractableStateEnum state, bool value)
        {
            states.SetStateValue(state, value ? 1 : 0);
            UpdateReceivers();
        }

        public T AddReceiver<T>() where T : ReceiverBase, new()
        {
            var receiver = new T { Host = this };
            InteractableEvents.Add(new InteractableEvent { Name = typeof(T).Name, ClassName = typeof(T).Name, AssemblyQualifiedName = typeof(T).AssemblyQualifiedName, Receiver = receiver });
            receiver.OnUpdate(states, this);
            return receiver;
        }

        public T GetReceiver<T>() where T : ReceiverBase
        {
            foreach (InteractableEvent interactableEvent in InteractableEvents)
            {
                if (interactableEvent?.Receiver is T receiver)
                {
                    return receiver;
                }
            }

            return null;
        }

        public List<T> GetReceivers<T>() where T : ReceiverBase
        {
            var result = new List<T>();
            foreach (InteractableEvent interactableEvent in InteractableEvents)
            {
                if (interactableEvent?.Receiver is T receiver)
                {
                    result.Add(receiver);
                }
            }

            return result;
        }

        /// <summary>Clicks the Interactable as a pointer click would; force clicks even when disabled.</summary>
        public void TriggerOnClick(bool force = false)
        {
            if (!force && !CanInteract())
            {
                return;
            }

            IncreaseDimension();
            SendOnClick(null);
        }

        public void IncreaseDimension()
        {
            if (ButtonMode == SelectionModes.Toggle)
            {
                if (IsToggled ? CanDeselect : CanSelect)
                {
                    IsToggled = !IsToggled;
                }
            }
            else if (dimensions > 1)
            {
                CurrentDimension = (currentDimension + 1) % dimensions;
            }
        }

        public void DecreaseDimension()
        {
            if (dimensions > 1)
            {
                CurrentDimension = (currentDimension - 1 + dimensions) % dimensions;
            }
        }

        public void ResetAllStates()
        {
            HasFocus = false;
            HasPress = false;
            states.ResetStates();
            CurrentDimension = currentDimension;
        }

        public bool CanInteract() => IsEnabled && isActiveAndEnabled;

        protected virtual void Awake()
        {
            if (StartDimensionIndex > 0)
            {
                currentDimension = Mathf.Clamp(StartDimensionIndex, 0, Math.Max(0, dimensions - 1));
            }

            isEnabled = enabledOnStart;
            foreach (InteractableEvent interactableEvent in InteractableEvents)
            {
                if (interactableEvent != null && interactableEvent.Receiver == null && !string.IsNullOrEmpty(interactableEvent.AssemblyQualifiedName))
                {
                    Type type = Type.GetType(interactableEvent.AssemblyQualifiedName);
                    if (type != null && typeof(ReceiverBase).IsAssignableFrom(type))
                    {
                        interactableEvent.Receiver = (ReceiverBase)Activator.CreateInstance(type, interactableEvent.Event);
                        interactableEvent.Receiver.Host = this;
                    }
                }
            }
        }

        protected virtual void OnEnable()
        {
            if (isGlobal)
            {
                CoreServices.InputSystem?.RegisterHandler<IMixedRealityInputHandler>(this);
                CoreServices.InputSystem?.RegisterHandler<IMixedRealitySpeechHandler>(this);
            }
        }

        protected virtual void Start()
        {
            SetState(InteractableStates.InteractableStateEnum.Toggled, IsToggled);
        }

        protected virtual void OnDisable()
        {
            if (isGlobal)
            {
                CoreServices.InputSystem?.UnregisterHandler<IMixedRealityInputHandler>(this);
                CoreServices.InputSystem?.UnregisterHandler<IMixedRealitySpeechHandler>(this);
            }

            HasFocus = false;
            HasPress = false;
        }

        private void SendOnClick(IMixedRealityPointer pointer)
        {
            ClickCount++;
            SetState(InteractableStates.InteractableStateEnum.Visited, true);
            OnClick?.Invoke();
            foreach (InteractableEvent interactableEvent in InteractableEvents.ToArray())
            {
                interactableEvent?.Receiver?.OnClick(states, this, pointer);
            }
        }

        /// <summary>
        /// Receivers are updated every frame as well, so time-based ones (hold) can fire.
        /// </summary>
        private void Update()
        {
            UpdateReceivers();
        }

        private void UpdateReceivers()
        {
            foreach (InteractableEvent interactableEvent in InteractableEvents.ToArray())
            {
                interactableEvent?.Receiver?.OnUpdate(states, this);
            }
        }

        public void OnBeforeFocusChange(FocusEventData eventData)
        {
        }

        public void OnFocusChanged(FocusEventData eventData)
        {
        }

        public void OnFocusEnter(FocusEventData eventData)
        {
            if (!CanInteract()) return;
            HasFocus = true;
            SetState(InteractableStates.InteractableStateEnum.Focus, true);
        }

        public void OnFocusExit(FocusEventData eventData)
        {
            HasFocus = false;
            HasPress = false;
            SetState(InteractableStates.InteractableStateEnum.Focus, false);
            SetState(InteractableStates.InteractableStateEnum.Pressed, false);
        }

        public void OnPointerDown(MixedRealityPointerEventData eventData)
        {
            if (!CanInteract()) return;
            HasPress = true;
            SetState(InteractableStates.InteractableStateEnum.Pressed, true);
        }

        public void OnPointerDragged(MixedRealityPointerEventData eventData)
        {
        }

        public void OnPointerUp(MixedRealityPointerEventData eventData)
        {
            HasPress = false;
            SetState(InteractableStates.InteractableStateEnum.Pressed, false);
        }

        public void OnPointerClicked(MixedRealityPointerEventData eventData)
        {
            if (!CanInteract() || (eventData != null && eventData.used)) return;
            IncreaseDimension();
            SendOnClick(eventData?.Pointer);
            eventData?.Use();
        }

        /// <summary>
        /// In this stub, focus is never required and the VoiceCommand state stays on until
        /// ResetAllStates, while MRTK's Interactable can require focus for speech and turns its
        /// voice state off again after a short delay.
        /// </summary>
        public void OnSpeechKeywordRecognized(SpeechEventData eventData)
        {
            if (!CanInteract() || string.IsNullOrEmpty(voiceCommand) || eventData == null) return;
            if (string.Equals(eventData.Command.Keyword, voiceCommand, StringComparison.OrdinalIgnoreCase))
            {
                SetState(InteractableStates.InteractableStateEnum.VoiceCommand, true);
                IncreaseDimension();
                SendOnClick(null);
                eventData.Use();
            }
        }

        public void OnTouchStarted(HandTrackingInputEventData eventData)
        {
            if (!CanInteract()) return;
            SetState(InteractableStates.InteractableStateEnum.PhysicalTouch, true);
        }

        public void OnTouchCompleted(HandTrackingInputEventData eventData)
        {
            bool wasTouching = states.IsOn(InteractableStates.InteractableStateEnum.PhysicalTouch);
            SetState(InteractableStates.InteractableStateEnum.PhysicalTouch, false);
            if (wasTouching && CanInteract())
            {
                IncreaseDimension();
                SendOnClick(null);
            }
        }

        public void OnTouchUpdated(HandTrackingInputEventData eventData)
        {
        }

        public void OnInputUp(InputEventData eventData)
        {
            if (isGlobal && HasPress)
            {
                HasPress = false;
                SetState(InteractableStates.InteractableStateEnum.Pressed, false);
            }
        }

        public void OnInputDown(InputEventData eventData)
        {
            if (isGlobal && CanInteract())
            {
                HasPress = true;
                SetState(InteractableStates.InteractableStateEnum.Pressed, true);
            }
        }
    }
}

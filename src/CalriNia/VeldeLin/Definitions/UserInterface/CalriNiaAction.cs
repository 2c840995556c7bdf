/*
 * Attaches click and toggle handlers to a UI control and drives its enabled state and its toggle
 * animation. Handlers go to an MRTK Interactable on the same GameObject if there is one, otherwise
 * to a Unity UI Button. Only when neither exists do they go into the private _action delegate that
 * Invoke calls. Component accessors call GetComponent on every use. When an
 * InteractableDeviceEnabler is present, its state is combined with every enable request, so a
 * device it rejects keeps the control disabled.
 */
using System;
using System.Linq;
using System.Reflection;
using CalriNia.VeldeLin.Core.GUI;
using Microsoft.MixedReality.Toolkit.UI;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace CalriNia.VeldeLin.Definitions.UserInterface
{
    public class CalriNiaAction : CalriNiaGUIElement
    {
        private event Action _action;

        private bool _isToggled = false;
        private InteractableDeviceEnabler _interactableDeviceEnabler;
        
        private Animator _animator;
        [SerializeField]
        private bool _playToggleAnimationOnStart = false;
        private const string TOGGLE_ON_ANIMATION = "ToggleSwitchForward";
        private const string TOGGLE_OFF_ANIMATION = "ToggleSwitchReverse";

        /// <summary>
        /// Cached after the first successful lookup; while no Animator is found, each access
        /// repeats GetComponent.
        /// </summary>
        private Animator GetAnimator => _animator ?? (_animator = GetComponent<Animator>());
        
        public bool IsEnable 
        {
            get { return InteractableComponent.IsEnabled; }
            set { SetEnable(value); }
        } 
        
        public BoxCollider BoxCollider  => GetComponent<BoxCollider>();
        
        public Interactable InteractableComponent => GetComponent<Interactable>();

        public PressableButton PressableButton => GetComponent<PressableButton>();

        public Button ButtonComponent => GetComponent<Button>();

        /// <summary>
        /// The getter returns only the fallback delegate; handlers registered on an Interactable or
        /// Button are not part of it.
        /// </summary>
        public Action Action
        {
            get => _action;
            set => SetAction(value);
        }

        /// <summary>
        /// Cached for SetEnable; SetEnabledState looks the enabler up again on each call.
        /// </summary>
        private void Awake()
        {
            _interactableDeviceEnabler = GetComponent<InteractableDeviceEnabler>();
        }

        /// <summary>
        /// Replaces every handler with one that runs action; a null action is ignored and the
        /// current handlers stay.
        /// </summary>
        public void SetAction(Action action)
        {
            if (action == null) return;

            RemoveAllListeners();
            AddListener(() => action?.Invoke());
            GetActionMethodName(action.Method);
        }

        public void RemoveAction(Action action)
        {
            RemoveAllListeners();
        }

        /// <summary>
        /// An Interactable takes priority over a Button. In the fallback case _action is assigned
        /// rather than combined, so each call replaces the previous handler.
        /// </summary>
        public void AddListener(UnityAction call)
        {
            if (InteractableComponent != null)
            {
                InteractableComponent.OnClick.AddListener(call);
                GetActionMethodName(call.Method);
                return;
            }

            if (ButtonComponent != null)
            {
                ButtonComponent.onClick.AddListener(call);
                GetActionMethodName(call.Method);
                return;
            }
            
            _action = call.Invoke;
            GetActionMethodName(_action.Method);
        }

        private void GetActionMethodName(MethodInfo methodInfo)
        {
            if (methodInfo == null) return;
        }

        public void RemoveAllListeners()
        {
            if (InteractableComponent != null)
            {
                InteractableComponent.OnClick.RemoveAllListeners();
            }

            if (ButtonComponent != null)
            {
                ButtonComponent.onClick.RemoveAllListeners();
            }

            _action = null;
        }

        public void RemoveListener(UnityAction call)
        {
            // This removal matches the delegate stored by AddListener because delegates for the
            // same method on the same target compare equal.
            _action -= call.Invoke;

            if (InteractableComponent != null)
            {
                InteractableComponent.OnClick.RemoveListener(call);
            }

            if (ButtonComponent != null)
            {
                ButtonComponent.onClick.RemoveListener(call);
            }
        }

        /// <summary>
        /// Records the Interactable's toggle state before running call, so _isToggled reflects the
        /// state the click produced.
        /// </summary>
        private UnityAction GetInteractableToggleCall(UnityAction call) => () =>
                                                                          {
                                                                              _isToggled = InteractableComponent.IsToggled;
                                                                              call.Invoke();
                                                                          };

        public void AddToggleListener(UnityAction call)
        {
            if (InteractableComponent != null)
            {
                InteractableComponent.OnClick.AddListener(GetInteractableToggleCall(call));
                GetActionMethodName(call.Method);
            }
        }

        public void AddToggleListener(UnityAction<bool> onToggleChanged)
        {
            // Maps select to true and deselect to false for a single bool callback.
            AddToggleListener(() => onToggleChanged(true), () => onToggleChanged(false));
        }

        /// <summary>
        /// Only works with toggle type interactable component.
        /// Will be executed in every state change.
        /// Other wise will be executed as 1 call.
        /// </summary>
        public void AddToggleListener(UnityAction onSelectCall, UnityAction onDeselectCall = null)
        {
            if (InteractableComponent != null)
            {
                if (onDeselectCall == null)
                {
                    AddToggleListener(onSelectCall);
                    GetActionMethodName(onSelectCall.Method);
                }
                else
                {
                    // Uses the first event whose receiver is an InteractableOnToggleReceiver: its
                    // Event fires on select and its OnDeselect fires on deselect. If there is no
                    // such receiver, nothing is registered.
                    var toggleReceiver = InteractableComponent.InteractableEvents.FirstOrDefault(interactableEvent => interactableEvent.Receiver is InteractableOnToggleReceiver);
                    if (toggleReceiver != null)
                    {
                        toggleReceiver.Event.AddListener(GetInteractableToggleCall(onSelectCall));
                        ((InteractableOnToggleReceiver)toggleReceiver.Receiver).OnDeselect.AddListener(GetInteractableToggleCall(onDeselectCall));
                    }
                }
            }
        }
        
        public void Invoke()
        {
            Action?.Invoke();
        }

        private void OnEnable()
        {
            if (_playToggleAnimationOnStart)
            {
                // Syncs the switch animation with the toggle state the Interactable already has
                // when the object is enabled.
                PlayToggleAnimation(InteractableComponent.IsToggled);    
            }

        }

        public void SetToggledState(bool isToggled)
        {
            // An unchanged state returns early, so the animation is not retriggered.
            if (InteractableComponent.IsToggled == isToggled) return;
            
            InteractableComponent.IsToggled = isToggled;
            _isToggled = isToggled;
            PlayToggleAnimation(_isToggled);
        }

        public void PlayToggleAnimation(bool isToggled)
        {
            if (GetAnimator == null) return;
            
            // Only an Animator running this named controller has the two triggers used below.
            if (GetAnimator.runtimeAnimatorController.name == "ToggleSwitch_AnimationController")
            {
                // Triggers stay set until a transition consumes them, so both are cleared first;
                // otherwise a pending opposite trigger could fire after the requested one.
                GetAnimator.ResetTrigger(TOGGLE_ON_ANIMATION);
                GetAnimator.ResetTrigger(TOGGLE_OFF_ANIMATION);
                var animation = isToggled ? TOGGLE_ON_ANIMATION : TOGGLE_OFF_ANIMATION;
                GetAnimator.SetTrigger(animation);
            }
        }

        public void SetEnabledState(bool isEnabled)
        {
            if (InteractableComponent != null)
            {
                _interactableDeviceEnabler = GetComponent<InteractableDeviceEnabler>();

                if (_interactableDeviceEnabler!=null)
                {
                    // Example: a request of true while the enabler reports false gives false; a
                    // request of false stays false.
                    isEnabled = isEnabled && _interactableDeviceEnabler.IsEnabled;
                }

                InteractableComponent.IsEnabled = isEnabled;
            }

        }

        public void SetEnable(bool isEnabled)
        {
            // Compares the raw request with the Interactable's current value. Without an
            // Interactable, the collider is updated on every call.
            if (InteractableComponent != null && isEnabled == IsEnable) return;
            
            if ( _interactableDeviceEnabler != null)
            {
                isEnabled = isEnabled && _interactableDeviceEnabler.IsEnabled;
            }

            if (InteractableComponent != null)
            {
                InteractableComponent.IsEnabled = isEnabled;
            }

            // A disabled collider is no longer hit by physics raycasts.
            if (BoxCollider != null)
            {
                BoxCollider.enabled = isEnabled;
            }
        }

        /// <summary>
        /// Switches the Interactable and PressableButton components themselves on or off instead of
        /// setting Interactable.IsEnabled, and does not consult the device enabler.
        /// </summary>
        public void SetEnableWithoutVisuals(bool isEnable)
        {
            if(InteractableComponent != null)
            {
                InteractableComponent.enabled = isEnable;
            }

            if(PressableButton != null)
            {
                PressableButton.enabled = isEnable;
            }
        }

        public void SetGameObjectActive(bool value)
        {
            if(gameObject.activeSelf != value)
            {
                gameObject.SetActive(value);
            }
        }

        public override void OnDestroy()
        {
            // Clears every OnClick handler on the Interactable and Button, and the fallback
            // delegate, before base cleanup.
            RemoveAllListeners();
            base.OnDestroy();
        }
    }
}

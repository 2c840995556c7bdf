/*
 * Drives an Animator with two triggers to show an Interactable's toggle state. The animation plays
 * on click, optionally on enable, and whenever Update sees IsToggled differ from the last seen
 * value. The polling means toggle changes made from code animate too. The Animator and
 * Interactable are fetched lazily from this GameObject and cached.
 */
using Microsoft.MixedReality.Toolkit.UI;
using UnityEngine;

namespace UtilityBox.MixedReality
{
    /// <summary>
    /// Play toggle animation clip when toggle event triggered (this will play when device run, not in editor!) 
    /// </summary>
    public class ToggleAnimation : MonoBehaviour
    {
        const string TOGGLE_ON_ANIMATION = "ToggleSwitchForward";
        const string TOGGLE_OFF_ANIMATION = "ToggleSwitchReverse";
        
        [SerializeField] private bool _playOnStart;
        
        private Animator _animator;
        private Animator GetAnimator => _animator ?? (_animator = GetComponent<Animator>());

        private Interactable _interactable;
        private Interactable GetInteractable => _interactable ?? (_interactable = GetComponent<Interactable>());
        
        bool _oldToggleOnState;

        void OnEnable()
        {
            if (_playOnStart)
            {
                PlayAnimation();
            }

            // Records the current state so Update doesn't replay an animation for the state
            // already shown at enable.
            _oldToggleOnState = GetInteractable.IsToggled;
        }

        void Start()
        {
            // Registered in Start rather than OnEnable, so the listener is added only once per
            // lifetime.
            GetInteractable.OnClick.AddListener(OnButtonClick);
        }

        void OnButtonClick()
        {
            PlayAnimation();
        }

        void Update()
        {
            if (GetInteractable.IsToggled != _oldToggleOnState)
            {
                PlayAnimation(GetInteractable.IsToggled);
                // Stores the new state so the trigger is set once per change, not every frame.
                _oldToggleOnState = GetInteractable.IsToggled;
            }
        }

        void PlayAnimation()
        {
            PlayAnimation(GetInteractable.IsToggled);
        }

        void PlayAnimation(bool isToggled)
        {
            if (GetAnimator != null)
            {
                // Clearing both triggers first stops a trigger still pending from an earlier call
                // from firing after the one set below.
                GetAnimator.ResetTrigger(TOGGLE_ON_ANIMATION);
                GetAnimator.ResetTrigger(TOGGLE_OFF_ANIMATION);

                var animationType = isToggled ? TOGGLE_ON_ANIMATION : TOGGLE_OFF_ANIMATION;
                GetAnimator.SetTrigger(animationType);
            }
        }
    }
}

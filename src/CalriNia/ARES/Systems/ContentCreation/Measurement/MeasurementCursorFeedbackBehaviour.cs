using Microsoft.MixedReality.Toolkit;
using Microsoft.MixedReality.Toolkit.Input;
using UnityEngine;

namespace CalriNia.ARES.Systems.ContentCreation.Measurement
{
    /// <summary>
    /// Enables input feedback on a MeasurementCursor if added to it
    /// </summary>
    public class MeasurementCursorFeedbackBehaviour : MonoBehaviour, IMixedRealityInputHandler
    {
        [SerializeField] private Animator _animator;
        [SerializeField] private string _clickedParameter = "Clicked";

        /// <summary>
        /// Called on Awake of the script. 
        /// This method plays an important role as it registers the script to receiving IMixedRealityInputHandler events.
        /// </summary>
        private void Awake()
        {
            // The handler is registered with the input system here, so input down events can reach
            // it without focus on this object.
            CoreServices.InputSystem.RegisterHandler<IMixedRealityInputHandler>(this);
        }

        /// <summary>
        /// Called when the script is being destroyed.
        /// It is an important method as it unregisters the script from receiving IMixedRealityInputHandler events.
        /// </summary>
        private void OnDestroy()
        {
            // The this check uses Unity's overloaded bool, and the InputSystem check covers the
            // service already being torn down.
            if (this && CoreServices.InputSystem != null)
            {
                CoreServices.InputSystem.UnregisterHandler<IMixedRealityInputHandler>(this);
            }
        }

        public void OnInputUp(InputEventData eventData)
        {
            //ignored
        }

        public void OnInputDown(InputEventData eventData)
        {
            // If no Animator is assigned in the inspector, the first one found in children is
            // looked up once and then cached in the field.
            if (!_animator)
                _animator = GetComponentInChildren<Animator>();
            
            _animator.SetTrigger(_clickedParameter);
        }
    }
}

/*
 * Force-ends the ObjectManipulator's manipulation when a hand from CustomHandManager reports
 * grabbing. When manipulation starts, it waits a frame, runs that check and sets
 * IsBeingManipulated. When manipulation ends, it clears the flag after three frames. Pointer-down
 * events record which hands pressed, and they repeat the check while the flag is set.
 */
using Microsoft.MixedReality.Toolkit.Input;
using Microsoft.MixedReality.Toolkit.UI;
using Microsoft.MixedReality.Toolkit.Utilities;
using System.Threading.Tasks;
using Cysharp.Threading.Tasks;
using UnityEngine;
using PlayerLoopTiming = Cysharp.Threading.Tasks.PlayerLoopTiming;

namespace CalriNia.Assembly.InputFeatures
{
    [RequireComponent(typeof(ObjectManipulator))]
    public class GrabBlocker : MonoBehaviour, IMixedRealityPointerHandler
    {
        private ObjectManipulator _objectManipulator;
        private CustomHandManager _handManager;

        private CustomHand _rightHand;
        private CustomHand _leftHand;

        [field: SerializeField]
        public bool IsBeingManipulated { get; private set; }

        private bool _blockLeftHand;
        private bool _blockRightHand;
        
        public bool IsBlockingEnabled => _blockLeftHand || _blockRightHand;

        private void OnEnable()
        {
            // The manager is looked up once and reused on later enables, while the hand references
            // are fetched again on every enable.
            if (_handManager == null)
            {
                _handManager = FindObjectOfType<CustomHandManager>();
            }
            
            _rightHand = _handManager.GetHandReference(Handedness.Right);
            _leftHand = _handManager.GetHandReference(Handedness.Left);

            _objectManipulator = GetComponent<ObjectManipulator>();

            // Added here and removed in OnDisable, so each enable leaves one subscription per
            // event.
            _objectManipulator.OnManipulationStarted.AddListener(BlockGrabbingAsync);
            _objectManipulator.OnManipulationEnded.AddListener(UnblockGrabbingAsync);
        }

        private void OnDisable()
        {
            _objectManipulator.OnManipulationStarted.RemoveListener(BlockGrabbingAsync);
            _objectManipulator.OnManipulationEnded.RemoveListener(UnblockGrabbingAsync);
        }

        private async void BlockGrabbingAsync(ManipulationEventData eventData)
        {
            //wait for one frame for extended eye gaze to update states and force the manipulator to end manipulation on active hands
            await Task.Yield();
            ApplyHandDetectionStates();

            // Set after the check, so it becomes true even when the manipulation was just
            // force-ended.
            IsBeingManipulated = true;
        }
        
        /// <summary>
        /// Either grabbing hand ends the manipulation; with both grabbing, ForceEndManipulation is
        /// called twice.
        /// </summary>
        private void ApplyHandDetectionStates()
        {
            if (_rightHand.IsGrabbing)
                _objectManipulator.ForceEndManipulation();

            if (_leftHand.IsGrabbing)
                _objectManipulator.ForceEndManipulation();
        }

        private async void UnblockGrabbingAsync(ManipulationEventData eventData)
        {
            //wait some frames for extended eye gaze to update states
            await UniTask.DelayFrame(3, PlayerLoopTiming.Update);

            IsBeingManipulated = false;
        }
        
        public void OnPointerDown(MixedRealityPointerEventData eventData)
        {
            var handedness = eventData.Handedness;

            // Both flags are overwritten on each press: a left-only press sets left true and right
            // false, while Both sets both. They keep these values until the next press.
            _blockLeftHand = handedness.HasFlag(Handedness.Left);
            _blockRightHand = handedness.HasFlag(Handedness.Right);
            
            if (IsBeingManipulated)
            {
                ApplyHandDetectionStates();
            }
        }

        public void OnPointerDragged(MixedRealityPointerEventData eventData)
        {

        }
        
        public void OnPointerUp(MixedRealityPointerEventData eventData)
        {
            
        }

        public void OnPointerClicked(MixedRealityPointerEventData eventData)
        {

        }
    }
}

/*
 * Tracks the left and right hand of the mixed reality input system as two CustomHand objects for
 * other components to read. Once the input system reports controllers, it registers for source
 * state and pose events and seeds each hand from sources already detected. From then on those
 * events update each hand's MRTK reference, visibility, rotation and forward. Every frame, each
 * visible hand gets its tip and thumb joint positions and their distance refreshed, and a static
 * helper switches the hand ray, grab and poke pointers on or off.
 */
using Microsoft.MixedReality.Toolkit;
using Microsoft.MixedReality.Toolkit.Input;
using Microsoft.MixedReality.Toolkit.Utilities;
using Microsoft.MixedReality.Toolkit.Utilities.Solvers;
using System;
using UnityEngine;

namespace CalriNia.Assembly.InputFeatures
{
    public class CustomHandManager : Utilities.Singleton<CustomHandManager>, IMixedRealitySourcePoseHandler, IMixedRealitySourceStateHandler
    {
        /// <summary>
        /// Serialized backing field, so the joint that feeds IndexTipPosition can be set in the
        /// inspector or later through SetTrackedTipJoint.
        /// </summary>
        [field: SerializeField]
        public TrackedHandJoint TrackedTipJoint { get; private set; } = TrackedHandJoint.IndexTip;

        public TrackedHandJoint TrackedThumbJoint { get; private set; } = TrackedHandJoint.ThumbTip;

        [SerializeField] private CustomHand _rightHand;

        [SerializeField] private CustomHand _leftHand;

        public event Action<CustomHand> HandActivated;

        public event Action<CustomHand> HandLost;

        public Transform CamTransform => CameraCache.Main.transform;

        /// <summary>
        /// Only Left maps to the left hand; Right and every other value, such as None or Both, fall
        /// back to the right hand.
        /// </summary>
        public CustomHand GetHandReference(Handedness handedness)
        {
            return handedness switch
            {
                Handedness.Right => _rightHand,
                Handedness.Left => _leftHand,
                _ => _rightHand
            };
        }

        /// <summary>
        /// True when at least one hand is visible and not grabbing; for example, a hidden left hand
        /// and a visible, idle right hand give true.
        /// </summary>
        public bool HasEmptyHand => (_leftHand.IsVisible && !_leftHand.IsGrabbing) ||
                                    (_rightHand.IsVisible && !_rightHand.IsGrabbing);

        /// <summary>
        /// Any needs one grabbing hand and Both needs two; values not listed, such as None, give
        /// false.
        /// </summary>
        public bool IsHandGrabbing(Handedness handedness)
        {
            return handedness switch
            {
                Handedness.Any => _leftHand.IsGrabbing || _rightHand.IsGrabbing,
                Handedness.Both => _leftHand.IsGrabbing && _rightHand.IsGrabbing,
                Handedness.Left => _leftHand.IsGrabbing,
                Handedness.Right => _rightHand.IsGrabbing,
                _ => false
            };
        }

        /// <summary>
        /// Both hands are created here after the base Awake, replacing whatever the serialized
        /// fields held.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();

            _rightHand = new CustomHand(Handedness.Right);
            _leftHand = new CustomHand(Handedness.Left);
        }

        /// <summary>
        /// Static, so it is shared by all instances and by the static SetPointerEnabledState; it
        /// starts as enabled.
        /// </summary>
        private static bool _pointerState = true;

        private void OnEnable()
        {
            RegisterEventsIfNeeded();
        }

        /// <summary>
        /// Cleared in OnDisable so that enabling again registers the handlers again.
        /// </summary>
        private bool _eventsRegistered;
        
        /// <summary>
        /// Called from OnEnable and from every Update, so registration is retried each frame until
        /// the input system exists and reports a controller, and then happens once.
        /// </summary>
        private void RegisterEventsIfNeeded()
        {
            if (_eventsRegistered)
            {
                return;
            }
            
            if (CoreServices.InputSystem == null)
            {
                return;
            }
            if (CoreServices.InputSystem.DetectedControllers.Count == 0)
            {
                return;
            }
            
            CoreServices.InputSystem.RegisterHandler<IMixedRealitySourceStateHandler>(this);
            CoreServices.InputSystem.RegisterHandler<IMixedRealitySourcePoseHandler>(this);
            _eventsRegistered = true;
            
            // Seeds hand state from hand sources that are already present, because their detection
            // came before this handler was registered; no HandActivated is raised on this path.
            foreach (var registeredInputSource in CoreServices.InputSystem.DetectedInputSources)
            {
                if (registeredInputSource.SourceType != InputSourceType.Hand)
                {
                    continue;
                }
            
                foreach (var pointer in registeredInputSource.Pointers)
                {
                    var hand = pointer.Controller as IMixedRealityHand;
                    // A pointer whose controller is not an IMixedRealityHand gives a null
                    // handedness and falls to the default case, so it is skipped.
                    switch (hand?.ControllerHandedness)
                    {
                        case Handedness.Left:
                            _leftHand.MrtkHand = hand;
                            _leftHand.IsVisible = hand != null;
                            break;
                        case Handedness.Right:
                            _rightHand.MrtkHand = hand;
                            _rightHand.IsVisible = hand != null;
                            break;
                        default:
                            continue;
                    }
                }
            }
        }

        private void OnDisable()
        {
            _eventsRegistered = false;
            CoreServices.InputSystem?.UnregisterHandler<IMixedRealitySourceStateHandler>(this);
            CoreServices.InputSystem?.UnregisterHandler<IMixedRealitySourcePoseHandler>(this);
        }

        /// <summary>
        /// Joints are read only for visible hands, because OnSourceLost sets MrtkHand to null.
        /// </summary>
        private void Update()
        {
            RegisterEventsIfNeeded();
            
            if (_leftHand.IsVisible)
                GetHandFingerPositions(_leftHand);
            
            if (_rightHand.IsVisible)
                GetHandFingerPositions(_rightHand);
        }

        /// <summary>
        /// When a joint is missing this frame its previous position is kept, so the distance can
        /// mix fresh and earlier values. Example: an index tip at (0, 0, 0.03) and a thumb tip at
        /// the origin give a FingersDistance of 0.03.
        /// </summary>
        private void GetHandFingerPositions(CustomHand hand)
        {
            if (hand.MrtkHand.TryGetJoint(TrackedTipJoint, out var tip))
                hand.IndexTipPosition = tip.Position;

            if (hand.MrtkHand.TryGetJoint(TrackedThumbJoint, out var thumb))
                hand.ThumbTipPosition = thumb.Position;

            hand.FingersDistance = Vector3.Distance(hand.IndexTipPosition, hand.ThumbTipPosition);
        }

        /// <summary>
        /// If the detected controller is not an IMixedRealityHand, MrtkHand becomes null and the
        /// hand stays hidden, but HandActivated is still raised. Handedness other than Left or
        /// Right is ignored.
        /// </summary>
        public void OnSourceDetected(SourceStateEventData eventData)
        {
            if (eventData.Controller == null)
                return;

            if (eventData.Controller.ControllerHandedness == Handedness.Left)
            {
                _leftHand.MrtkHand = eventData.Controller as IMixedRealityHand;
                _leftHand.IsVisible = _leftHand.MrtkHand != null;
                OnHandActivated(_leftHand);
            }
            else if (eventData.Controller.ControllerHandedness == Handedness.Right)
            {
                _rightHand.MrtkHand = eventData.Controller as IMixedRealityHand;
                _rightHand.IsVisible = _rightHand.MrtkHand != null;
                OnHandActivated(_rightHand);
            }
        }

        private void OnHandActivated(CustomHand customHand)
        {
            HandActivated?.Invoke(customHand);
        }

        /// <summary>
        /// Clears the reference and visibility before raising HandLost, so listeners see the hand
        /// as gone.
        /// </summary>
        public void OnSourceLost(SourceStateEventData eventData)
        {
            if (eventData.Controller == null)
                return;

            if (eventData.Controller?.ControllerHandedness == Handedness.Left)
            {
                _leftHand.MrtkHand = null;
                _leftHand.IsVisible = false;
                OnHandLost(_leftHand);
            }
            else if (eventData.Controller?.ControllerHandedness == Handedness.Right)
            {
                _rightHand.MrtkHand = null;
                _rightHand.IsVisible = false;
                OnHandLost(_rightHand);
            }
        }

        private void OnHandLost(CustomHand customHand)
        {
            HandLost?.Invoke(customHand);
        }

        /// <summary>
        /// Stores rotation and forward for the matching hand whether or not it is visible; events
        /// without a controller are ignored.
        /// </summary>
        public void OnSourcePoseChanged(SourcePoseEventData<MixedRealityPose> eventData)
        {
            var handedness = eventData.Controller?.ControllerHandedness;

            if (handedness == null)
                return;

            if (handedness == Handedness.Left)
            {
                _leftHand.Rotation = eventData.SourceData.Rotation;
                _leftHand.Forward = eventData.SourceData.Forward;
            }
            else if (handedness == Handedness.Right)
            {
                _rightHand.Rotation = eventData.SourceData.Rotation;
                _rightHand.Forward = eventData.SourceData.Forward;
            }
        }

        private void TogglePointers()
        {
            SetPointerEnabledState(!_pointerState, Handedness.Both);
        }

        internal void SetTrackedTipJoint(TrackedHandJoint trackedHandJoint)
        {
            TrackedTipJoint = trackedHandJoint;
        }

        /// <summary>
        /// The new state is stored even when the input system is null, in which case no pointer
        /// changes. True restores PointerBehavior.Default and false sets AlwaysOff, applied alike
        /// to ray, grab and poke pointers for the given handedness.
        /// </summary>
        public static void SetPointerEnabledState(bool newState, Handedness handedness)
        {
            _pointerState = newState;
            var pointerBehavior = newState ? PointerBehavior.Default : PointerBehavior.AlwaysOff;
            if (CoreServices.InputSystem != null)
            {
                PointerUtils.SetHandRayPointerBehavior(pointerBehavior, handedness);
                PointerUtils.SetHandGrabPointerBehavior(pointerBehavior, handedness);
                PointerUtils.SetHandPokePointerBehavior(pointerBehavior, handedness);
            }
        }

        #region NOT USED INTERFACE METHODS 
        public void OnSourcePoseChanged(SourcePoseEventData<Vector3> eventData)
        {

        }

        public void OnSourcePoseChanged(SourcePoseEventData<Quaternion> eventData)
        {

        }

        public void OnSourcePoseChanged(SourcePoseEventData<TrackingState> eventData)
        {

        }

        public void OnSourcePoseChanged(SourcePoseEventData<Vector2> eventData)
        {

        }
        #endregion NOT USED INTERFACE METHODS 
    }
}

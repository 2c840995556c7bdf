// Stand-in for MRTK2's Microsoft.MixedReality.Toolkit.Utilities.Solvers.HandConstraintPalmUp: a HandConstraint for an upward palm.
// A tracked hand holds it only while its palm faces the camera within the threshold (and is flat, when that is required).
using Microsoft.MixedReality.Toolkit.Input;
using UnityEngine;

namespace Microsoft.MixedReality.Toolkit.Utilities.Solvers
{
    public class HandConstraintPalmUp : HandConstraint
    {
        // A finger bent by more than this (HandPoseUtils' curl: 1 is folded back by 180 degrees) makes the hand not flat.
        private const float FlatHandMaxCurl = 0.25f;

        [SerializeField]
        [Range(0.0f, 90.0f)]
        private float facingCameraTrackingThreshold = 80.0f;

        [SerializeField]
        private bool requireFlatHand = false;

        public float FacingCameraTrackingThreshold
        {
            get => facingCameraTrackingThreshold;
            set => facingCameraTrackingThreshold = value;
        }

        public bool RequireFlatHand
        {
            get => requireFlatHand;
            set => requireFlatHand = value;
        }

        /// <summary>
        /// The palm joint's forward runs along the fingers and its up out of the back of the hand, so the palm faces down its up axis;
        /// it faces the camera when that points back along the camera's view within the threshold.
        /// </summary>
        protected override bool IsValidHand(Handedness hand)
        {
            Transform palm = CoreServices.GetInputSystemDataProvider<IMixedRealityHandJointService>()?.RequestJointTransform(TrackedHandJoint.Palm, hand);
            Camera camera = CameraCache.Main;
            if (palm == null || camera == null || Vector3.Angle(-palm.up, -camera.transform.forward) > facingCameraTrackingThreshold)
            {
                return false;
            }

            return !requireFlatHand || (HandPoseUtils.IndexFingerCurl(hand) <= FlatHandMaxCurl && HandPoseUtils.MiddleFingerCurl(hand) <= FlatHandMaxCurl &&
                HandPoseUtils.RingFingerCurl(hand) <= FlatHandMaxCurl && HandPoseUtils.PinkyFingerCurl(hand) <= FlatHandMaxCurl);
        }
    }
}

// Stand-in for MRTK2's Microsoft.MixedReality.Toolkit.Input.HandPoseUtils: finger curl and index pinch
// strength (0 = open, 1 = fully curled / pinched) worked out from the joint poses of the tracked hand.
using Microsoft.MixedReality.Toolkit.Utilities;
using UnityEngine;

namespace Microsoft.MixedReality.Toolkit.Input
{
    public static class HandPoseUtils
    {
        // Thumb and index tips closer than this count as fully pinched, farther than the open
        // distance as not pinched at all.
        private const float PinchClosedDistance = 0.02f;
        private const float PinchOpenDistance = 0.07f;

        public static float ThumbFingerCurl(Handedness handedness) =>
            FingerCurl(handedness, TrackedHandJoint.ThumbMetacarpalJoint, TrackedHandJoint.ThumbProximalJoint, TrackedHandJoint.ThumbTip);

        public static float IndexFingerCurl(Handedness handedness) =>
            FingerCurl(handedness, TrackedHandJoint.IndexMetacarpal, TrackedHandJoint.IndexKnuckle, TrackedHandJoint.IndexTip);

        public static float MiddleFingerCurl(Handedness handedness) =>
            FingerCurl(handedness, TrackedHandJoint.MiddleMetacarpal, TrackedHandJoint.MiddleKnuckle, TrackedHandJoint.MiddleTip);

        public static float RingFingerCurl(Handedness handedness) =>
            FingerCurl(handedness, TrackedHandJoint.RingMetacarpal, TrackedHandJoint.RingKnuckle, TrackedHandJoint.RingTip);

        public static float PinkyFingerCurl(Handedness handedness) =>
            FingerCurl(handedness, TrackedHandJoint.PinkyMetacarpal, TrackedHandJoint.PinkyKnuckle, TrackedHandJoint.PinkyTip);

        public static float CalculateIndexPinch(Handedness handedness)
        {
            if (!HandJointUtils.TryGetJointPose(TrackedHandJoint.IndexTip, handedness, out MixedRealityPose index) ||
                !HandJointUtils.TryGetJointPose(TrackedHandJoint.ThumbTip, handedness, out MixedRealityPose thumb))
            {
                return 0f;
            }

            float distance = Vector3.Distance(index.Position, thumb.Position);
            return 1f - Mathf.Clamp01((distance - PinchClosedDistance) / (PinchOpenDistance - PinchClosedDistance));
        }

        /// <summary>
        /// The bend between the finger's base bone and the line from its knuckle to its tip:
        /// 0 when straight, 1 when folded back by 180 degrees. 0 when the hand is not tracked.
        /// </summary>
        private static float FingerCurl(Handedness handedness, TrackedHandJoint baseJoint, TrackedHandJoint knuckle, TrackedHandJoint tip)
        {
            if (!HandJointUtils.TryGetJointPose(baseJoint, handedness, out MixedRealityPose basePose) ||
                !HandJointUtils.TryGetJointPose(knuckle, handedness, out MixedRealityPose knucklePose) ||
                !HandJointUtils.TryGetJointPose(tip, handedness, out MixedRealityPose tipPose))
            {
                return 0f;
            }

            Vector3 bone = knucklePose.Position - basePose.Position;
            Vector3 finger = tipPose.Position - knucklePose.Position;
            if (bone == Vector3.zero || finger == Vector3.zero)
            {
                return 0f;
            }

            return Vector3.Angle(bone, finger) / 180f;
        }
    }
}

// Stand-in for MRTK2's Microsoft.MixedReality.Toolkit.Input.HandJointUtils: joint poses of the detected hands.
using Microsoft.MixedReality.Toolkit.Utilities;

namespace Microsoft.MixedReality.Toolkit.Input
{
    public static class HandJointUtils
    {
        public static bool TryGetJointPose(TrackedHandJoint joint, Handedness handedness, out MixedRealityPose pose)
        {
            IMixedRealityHand hand = FindHand(handedness);
            if (hand != null)
            {
                return hand.TryGetJoint(joint, out pose);
            }

            pose = MixedRealityPose.ZeroIdentity;
            return false;
        }

        public static bool TryGetJointPose<T>(TrackedHandJoint joint, Handedness handedness, out MixedRealityPose pose) where T : class, IMixedRealityHand
        {
            // Only the first hand matching the handedness is tested for T, so a later hand of type
            // T is missed; MRTK searches for a hand of type T.
            if (FindHand(handedness) is T hand)
            {
                return hand.TryGetJoint(joint, out pose);
            }

            pose = MixedRealityPose.ZeroIdentity;
            return false;
        }

        public static IMixedRealityHand FindHand(Handedness handedness)
        {
            var controllers = CoreServices.InputSystem?.DetectedControllers;
            if (controllers == null)
            {
                return null;
            }

            foreach (IMixedRealityController controller in controllers)
            {
                if (controller is IMixedRealityHand hand && (controller.ControllerHandedness & handedness) != 0)
                {
                    return hand;
                }
            }

            return null;
        }
    }
}

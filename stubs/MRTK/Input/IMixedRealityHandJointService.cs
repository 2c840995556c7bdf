// Stand-in for MRTK2's Microsoft.MixedReality.Toolkit.Input.IMixedRealityHandJointService: transforms that follow tracked hand joints.
using Microsoft.MixedReality.Toolkit.Utilities;
using UnityEngine;

namespace Microsoft.MixedReality.Toolkit.Input
{
    public interface IMixedRealityHandJointService : IMixedRealityInputDeviceManager
    {
        Transform RequestJointTransform(TrackedHandJoint joint, Handedness handedness);

        bool IsHandTracked(Handedness handedness);
    }
}

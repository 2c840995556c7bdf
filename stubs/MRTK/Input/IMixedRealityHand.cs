// Stand-in for MRTK2's Microsoft.MixedReality.Toolkit.Input.IMixedRealityHand: an articulated hand controller.
using Microsoft.MixedReality.Toolkit.Utilities;

namespace Microsoft.MixedReality.Toolkit.Input
{
    public interface IMixedRealityHand : IMixedRealityController
    {
        bool TryGetJoint(TrackedHandJoint joint, out MixedRealityPose pose);
    }
}

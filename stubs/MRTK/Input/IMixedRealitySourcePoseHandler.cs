// Stand-in for MRTK2's Microsoft.MixedReality.Toolkit.Input.IMixedRealitySourcePoseHandler: receives source pose changes.
using UnityEngine;

namespace Microsoft.MixedReality.Toolkit.Input
{
    public interface IMixedRealitySourcePoseHandler : IMixedRealitySourceStateHandler
    {
        void OnSourcePoseChanged(SourcePoseEventData<TrackingState> eventData);

        void OnSourcePoseChanged(SourcePoseEventData<Vector2> eventData);

        void OnSourcePoseChanged(SourcePoseEventData<Vector3> eventData);

        void OnSourcePoseChanged(SourcePoseEventData<Quaternion> eventData);

        void OnSourcePoseChanged(SourcePoseEventData<Microsoft.MixedReality.Toolkit.Utilities.MixedRealityPose> eventData);
    }
}

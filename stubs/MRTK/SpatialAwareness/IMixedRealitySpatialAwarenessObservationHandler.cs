// Stand-in for MRTK2's Microsoft.MixedReality.Toolkit.SpatialAwareness.IMixedRealitySpatialAwarenessObservationHandler<T>: receives observations.
using UnityEngine.EventSystems;

namespace Microsoft.MixedReality.Toolkit.SpatialAwareness
{
    public interface IMixedRealitySpatialAwarenessObservationHandler<T> : IEventSystemHandler
    {
        void OnObservationAdded(MixedRealitySpatialAwarenessEventData<T> eventData);

        void OnObservationUpdated(MixedRealitySpatialAwarenessEventData<T> eventData);

        void OnObservationRemoved(MixedRealitySpatialAwarenessEventData<T> eventData);
    }
}

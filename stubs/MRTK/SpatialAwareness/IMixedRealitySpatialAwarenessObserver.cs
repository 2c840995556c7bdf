// Stand-in for MRTK2's Microsoft.MixedReality.Toolkit.SpatialAwareness.IMixedRealitySpatialAwarenessObserver: a spatial observer data provider.
using UnityEngine;

namespace Microsoft.MixedReality.Toolkit.SpatialAwareness
{
    public interface IMixedRealitySpatialAwarenessObserver : IMixedRealityDataProvider, IMixedRealityEventSource
    {
        int DefaultPhysicsLayer { get; }

        bool IsRunning { get; }

        bool IsStationaryObserver { get; set; }

        Vector3 ObservationExtents { get; set; }

        Quaternion ObserverRotation { get; set; }

        Vector3 ObserverOrigin { get; set; }

        float UpdateInterval { get; set; }

        void Resume();

        void Suspend();

        void ClearObservations();
    }
}

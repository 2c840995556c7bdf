// Stand-in for MRTK2's Microsoft.MixedReality.Toolkit.SpatialAwareness.IMixedRealitySpatialAwarenessSystem: owns the observers and their objects.
using UnityEngine;

namespace Microsoft.MixedReality.Toolkit.SpatialAwareness
{
    public interface IMixedRealitySpatialAwarenessSystem : IMixedRealityEventSystem
    {
        GameObject SpatialAwarenessObjectParent { get; }

        GameObject CreateSpatialAwarenessObservationParent(string name);

        uint GenerateNewSourceId();

        void ResumeObservers();

        void SuspendObservers();

        void ClearObservations();
    }
}

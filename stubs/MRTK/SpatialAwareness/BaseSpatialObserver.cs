// Stand-in for MRTK2's Microsoft.MixedReality.Toolkit.SpatialAwareness.BaseSpatialObserver: base of spatial observers (source id, extents, running state).
using System.Collections;
using UnityEngine;

namespace Microsoft.MixedReality.Toolkit.SpatialAwareness
{
    public abstract class BaseSpatialObserver : BaseDataProvider<IMixedRealitySpatialAwarenessSystem>, IMixedRealitySpatialAwarenessObserver
    {
        protected BaseSpatialObserver(IMixedRealitySpatialAwarenessSystem spatialAwarenessSystem, string name = null, uint priority = DefaultPriority, BaseMixedRealityProfile profile = null)
            : base(spatialAwarenessSystem, name, priority, profile)
        {
            SourceId = spatialAwarenessSystem != null ? spatialAwarenessSystem.GenerateNewSourceId() : 0;
            SourceName = name;
        }

        public uint SourceId { get; }

        public string SourceName { get; }

        public virtual int DefaultPhysicsLayer { get; protected set; } = 31;

        public bool IsRunning { get; protected set; }

        public bool IsStationaryObserver { get; set; }

        public Vector3 ObservationExtents { get; set; } = Vector3.one * 3f;

        public Quaternion ObserverRotation { get; set; } = Quaternion.identity;

        public Vector3 ObserverOrigin { get; set; } = Vector3.zero;

        public float UpdateInterval { get; set; } = 3.5f;

        public virtual void Resume()
        {
            IsRunning = true;
        }

        public virtual void Suspend()
        {
            IsRunning = false;
        }

        public virtual void ClearObservations()
        {
        }

        public new bool Equals(object x, object y)
        {
            return x is IMixedRealityEventSource a && y is IMixedRealityEventSource b && a.SourceId == b.SourceId && a.SourceName == b.SourceName;
        }

        public int GetHashCode(object obj) => obj is IMixedRealityEventSource s ? (int)s.SourceId : 0;
    }
}

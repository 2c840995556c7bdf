// Stand-in for MRTK2's Microsoft.MixedReality.Toolkit.SpatialAwareness.MixedRealitySpatialAwarenessEventData<T>: an observation added/updated/removed.
using UnityEngine.EventSystems;

namespace Microsoft.MixedReality.Toolkit.SpatialAwareness
{
    public class MixedRealitySpatialAwarenessEventData<T> : GenericBaseEventData
    {
        public MixedRealitySpatialAwarenessEventData(EventSystem eventSystem) : base(eventSystem)
        {
        }

        public int Id { get; private set; }

        public T SpatialObject { get; private set; }

        public void Initialize(IMixedRealitySpatialAwarenessObserver observer, int id, T spatialObject)
        {
            BaseInitialize(observer);
            Id = id;
            SpatialObject = spatialObject;
        }
    }
}

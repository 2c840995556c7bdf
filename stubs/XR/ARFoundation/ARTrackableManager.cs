// Stand-in for Unity's UnityEngine.XR.ARFoundation.ARTrackableManager<...>: keeps one GameObject per trackable reported by its subsystem.
// Nothing is reported by itself here: the provider (or the host) passes changes to ApplyChanges.
using System.Collections.Generic;
using UnityEngine.XR.ARSubsystems;

namespace UnityEngine.XR.ARFoundation
{
    public abstract class ARTrackableManager<TSubsystem, TSubsystemDescriptor, TProvider, TSessionRelativeData, TTrackable> : MonoBehaviour
        where TSubsystem : class
        where TSessionRelativeData : struct, ITrackable
        where TTrackable : ARTrackable<TSessionRelativeData, TTrackable>
    {
        protected Dictionary<TrackableId, TTrackable> m_Trackables = new Dictionary<TrackableId, TTrackable>();

        public TSubsystem subsystem { get; protected set; }

        public IReadOnlyDictionary<TrackableId, TTrackable> trackables => m_Trackables;

        protected virtual GameObject GetPrefab() => null;

        protected virtual string gameObjectName => typeof(TTrackable).Name;

        protected virtual void OnTrackablesChanged(List<TTrackable> added, List<TTrackable> updated, List<TTrackable> removed)
        {
        }

        protected virtual void OnAfterSetSessionRelativeData(TTrackable trackable, TSessionRelativeData sessionRelativeData)
        {
        }

        /// <summary>Creates, updates and removes trackables as their subsystem reported, then raises OnTrackablesChanged.</summary>
        public void ApplyChanges(IEnumerable<TSessionRelativeData> added, IEnumerable<TSessionRelativeData> updated, IEnumerable<TrackableId> removed)
        {
            var addedList = new List<TTrackable>();
            var updatedList = new List<TTrackable>();
            var removedList = new List<TTrackable>();
            foreach (TSessionRelativeData data in added ?? System.Array.Empty<TSessionRelativeData>())
            {
                TTrackable trackable = CreateOrGet(data.trackableId);
                trackable.SetSessionRelativeData(data);
                OnAfterSetSessionRelativeData(trackable, data);
                addedList.Add(trackable);
            }

            foreach (TSessionRelativeData data in updated ?? System.Array.Empty<TSessionRelativeData>())
            {
                TTrackable trackable = CreateOrGet(data.trackableId);
                trackable.SetSessionRelativeData(data);
                OnAfterSetSessionRelativeData(trackable, data);
                updatedList.Add(trackable);
            }

            foreach (TrackableId id in removed ?? System.Array.Empty<TrackableId>())
            {
                if (m_Trackables.TryGetValue(id, out TTrackable trackable))
                {
                    m_Trackables.Remove(id);
                    removedList.Add(trackable);
                }
            }

            OnTrackablesChanged(addedList, updatedList, removedList);
            foreach (TTrackable trackable in removedList)
            {
                if (trackable != null && trackable.destroyOnRemoval)
                {
                    Destroy(trackable.gameObject);
                }
            }
        }

        private TTrackable CreateOrGet(TrackableId id)
        {
            if (m_Trackables.TryGetValue(id, out TTrackable existing))
            {
                return existing;
            }

            GameObject prefab = GetPrefab();
            GameObject go = prefab != null ? Instantiate(prefab) : new GameObject();
            go.name = $"{gameObjectName} {id}";
            // New trackables are parented under this manager here, while AR Foundation puts them
            // under the XR origin's trackables parent.
            go.transform.SetParent(transform, false);
            TTrackable trackable = go.GetComponent<TTrackable>();
            if (trackable == null)
            {
                trackable = go.AddComponent<TTrackable>();
            }

            m_Trackables.Add(id, trackable);
            return trackable;
        }
    }
}

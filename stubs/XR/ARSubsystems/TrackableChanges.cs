// Stand-in for Unity's UnityEngine.XR.ARSubsystems.TrackableChanges<T>: the trackables added, updated and removed since the last poll.
using System;
using Unity.Collections;

namespace UnityEngine.XR.ARSubsystems
{
    public struct TrackableChanges<T> : IDisposable where T : struct
    {
        public TrackableChanges(int addedCount, int updatedCount, int removedCount, Allocator allocator)
        {
            m_Added = new NativeArray<T>(addedCount, allocator);
            m_Updated = new NativeArray<T>(updatedCount, allocator);
            m_Removed = new NativeArray<TrackableId>(removedCount, allocator);
            isCreated = true;
        }

        private NativeArray<T> m_Added;
        private NativeArray<T> m_Updated;
        private NativeArray<TrackableId> m_Removed;

        public bool isCreated { get; private set; }

        public NativeArray<T> added => m_Added;

        public NativeArray<T> updated => m_Updated;

        public NativeArray<TrackableId> removed => m_Removed;

        public void Dispose()
        {
            if (isCreated)
            {
                m_Added.Dispose();
                m_Updated.Dispose();
                m_Removed.Dispose();
            }

            isCreated = false;
        }
    }
}

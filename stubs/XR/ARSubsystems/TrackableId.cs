// Stand-in for Unity's UnityEngine.XR.ARSubsystems.TrackableId: a 128-bit id of an AR trackable.
using System;

namespace UnityEngine.XR.ARSubsystems
{
    [Serializable]
    public struct TrackableId : IEquatable<TrackableId>
    {
        public TrackableId(ulong subId1, ulong subId2)
        {
            m_SubId1 = subId1;
            m_SubId2 = subId2;
        }

        private ulong m_SubId1;
        private ulong m_SubId2;

        public static TrackableId invalidId => default;

        public ulong subId1
        {
            get => m_SubId1;
            set => m_SubId1 = value;
        }

        public ulong subId2
        {
            get => m_SubId2;
            set => m_SubId2 = value;
        }

        public bool Equals(TrackableId other) => m_SubId1 == other.m_SubId1 && m_SubId2 == other.m_SubId2;

        public override bool Equals(object obj) => obj is TrackableId other && Equals(other);

        public override int GetHashCode() => HashCode.Combine(m_SubId1, m_SubId2);

        public override string ToString() => $"{m_SubId1:X16}-{m_SubId2:X16}";

        public static bool operator ==(TrackableId a, TrackableId b) => a.Equals(b);

        public static bool operator !=(TrackableId a, TrackableId b) => !a.Equals(b);
    }
}

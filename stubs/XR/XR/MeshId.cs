// Stand-in for Unity's UnityEngine.XR.MeshId: id of a mesh chunk of the meshing subsystem.
using System;

namespace UnityEngine.XR
{
    public struct MeshId : IEquatable<MeshId>
    {
        public MeshId(ulong subId1, ulong subId2)
        {
            this.subId1 = subId1;
            this.subId2 = subId2;
        }

        private readonly ulong subId1;
        private readonly ulong subId2;

        public static MeshId InvalidId => default;

        public bool Equals(MeshId other) => subId1 == other.subId1 && subId2 == other.subId2;

        public override bool Equals(object obj) => obj is MeshId other && Equals(other);

        public override int GetHashCode() => HashCode.Combine(subId1, subId2);

        public override string ToString() => $"{subId1:X16}-{subId2:X16}";

        public static bool operator ==(MeshId a, MeshId b) => a.Equals(b);

        public static bool operator !=(MeshId a, MeshId b) => !a.Equals(b);
    }
}

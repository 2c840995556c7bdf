// Stand-in for MRTK2's Microsoft.MixedReality.Toolkit.Utilities.MixedRealityPose: a position and rotation.
using System;
using UnityEngine;

namespace Microsoft.MixedReality.Toolkit.Utilities
{
    [Serializable]
    public struct MixedRealityPose : IEquatable<MixedRealityPose>
    {
        public MixedRealityPose(Vector3 position, Quaternion rotation)
        {
            this.position = position;
            this.rotation = rotation;
        }

        public MixedRealityPose(Vector3 position)
        {
            this.position = position;
            rotation = Quaternion.identity;
        }

        public MixedRealityPose(Quaternion rotation)
        {
            position = Vector3.zero;
            this.rotation = rotation;
        }

        public static MixedRealityPose ZeroIdentity { get; } = new MixedRealityPose(Vector3.zero, Quaternion.identity);

        [SerializeField]
        private Vector3 position;

        [SerializeField]
        private Quaternion rotation;

        public Vector3 Position
        {
            get => position;
            set => position = value;
        }

        public Quaternion Rotation
        {
            get => rotation;
            set => rotation = value;
        }

        public Vector3 Forward => rotation * Vector3.forward;

        public static bool operator ==(MixedRealityPose left, MixedRealityPose right) => left.Equals(right);

        public static bool operator !=(MixedRealityPose left, MixedRealityPose right) => !left.Equals(right);

        // Rotations compare exactly: the engine's == calls two zero quaternions unequal, and callers test `pose != default` for no pose.
        public bool Equals(MixedRealityPose other) => Position == other.Position && Rotation.Equals(other.Rotation);

        public override bool Equals(object obj) => obj is MixedRealityPose other && Equals(other);

        public override int GetHashCode() => HashCode.Combine(Position, Rotation);

        public override string ToString() => $"{position} | {rotation}";
    }
}

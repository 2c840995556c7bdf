// Stand-in for MRTK2's Microsoft.MixedReality.Toolkit.Utilities.MixedRealityTransform: a pose plus scale.
using System;
using UnityEngine;

namespace Microsoft.MixedReality.Toolkit.Utilities
{
    [Serializable]
    public struct MixedRealityTransform : IEquatable<MixedRealityTransform>
    {
        public MixedRealityTransform(Transform transform) : this(transform.position, transform.rotation, transform.localScale)
        {
        }

        public MixedRealityTransform(Vector3 position, Quaternion rotation, Vector3 scale)
        {
            pose = new MixedRealityPose(position, rotation);
            this.scale = scale;
        }

        [SerializeField]
        private MixedRealityPose pose;

        [SerializeField]
        private Vector3 scale;

        public Vector3 Position
        {
            get => pose.Position;
            set => pose.Position = value;
        }

        public Quaternion Rotation
        {
            get => pose.Rotation;
            set => pose.Rotation = value;
        }

        public Vector3 Scale
        {
            get => scale;
            set => scale = value;
        }

        public bool Equals(MixedRealityTransform other) => pose == other.pose && scale == other.scale;

        public override bool Equals(object obj) => obj is MixedRealityTransform other && Equals(other);

        public override int GetHashCode() => HashCode.Combine(pose, scale);

        public override string ToString() => $"{pose} | {scale}";
    }
}

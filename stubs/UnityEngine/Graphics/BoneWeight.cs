// Stand-in for Unity's UnityEngine.BoneWeight (core module): up to four bone influences of a vertex.
using System;

namespace UnityEngine
{
    [Serializable]
    public struct BoneWeight : IEquatable<BoneWeight>
    {
        public float weight0 { get; set; }
        public float weight1 { get; set; }
        public float weight2 { get; set; }
        public float weight3 { get; set; }
        public int boneIndex0 { get; set; }
        public int boneIndex1 { get; set; }
        public int boneIndex2 { get; set; }
        public int boneIndex3 { get; set; }

        public bool Equals(BoneWeight other) => weight0 == other.weight0 && weight1 == other.weight1 && weight2 == other.weight2 && weight3 == other.weight3
            && boneIndex0 == other.boneIndex0 && boneIndex1 == other.boneIndex1 && boneIndex2 == other.boneIndex2 && boneIndex3 == other.boneIndex3;
        public override bool Equals(object other) => other is BoneWeight b && Equals(b);
        public override int GetHashCode() => HashCode.Combine(boneIndex0, boneIndex1, boneIndex2, boneIndex3, weight0, weight1, weight2, weight3);
        /// <summary>
        /// == compares the weights exactly here, whereas Unity's operator compares them as a
        /// Vector4, which tolerates a tiny difference.
        /// </summary>
        public static bool operator ==(BoneWeight lhs, BoneWeight rhs) => lhs.Equals(rhs);
        public static bool operator !=(BoneWeight lhs, BoneWeight rhs) => !lhs.Equals(rhs);
    }
}

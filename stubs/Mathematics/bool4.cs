// Stand-in for Unity.Mathematics.bool4 (com.unity.mathematics): 4-component bool vector, the result of vector comparisons.
using System;

namespace Unity.Mathematics
{
    public struct bool4 : IEquatable<bool4>
    {
        public bool x;
        public bool y;
        public bool z;
        public bool w;

        public bool4(bool x, bool y, bool z, bool w)
        {
            this.x = x;
            this.y = y;
            this.z = z;
            this.w = w;
        }

        public static bool4 operator !(bool4 v) => new bool4(!v.x, !v.y, !v.z, !v.w);
        public static bool4 operator &(bool4 a, bool4 b) => new bool4(a.x & b.x, a.y & b.y, a.z & b.z, a.w & b.w);
        public static bool4 operator |(bool4 a, bool4 b) => new bool4(a.x | b.x, a.y | b.y, a.z | b.z, a.w | b.w);
        public bool Equals(bool4 other) => x == other.x && y == other.y && z == other.z && w == other.w;
        public override bool Equals(object o) => o is bool4 other && Equals(other);
        /// <summary>
        /// Uses HashCode.Combine, so hashes differ from Unity's math.hash.
        /// </summary>
        public override int GetHashCode() => HashCode.Combine(x, y, z, w);
        public override string ToString() => $"bool4({x}, {y}, {z}, {w})";
    }
}

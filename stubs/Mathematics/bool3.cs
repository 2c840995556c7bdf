// Stand-in for Unity.Mathematics.bool3 (com.unity.mathematics): 3-component bool vector, the result of vector comparisons.
using System;

namespace Unity.Mathematics
{
    public struct bool3 : IEquatable<bool3>
    {
        public bool x;
        public bool y;
        public bool z;

        public bool3(bool x, bool y, bool z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static bool3 operator !(bool3 v) => new bool3(!v.x, !v.y, !v.z);
        public static bool3 operator &(bool3 a, bool3 b) => new bool3(a.x & b.x, a.y & b.y, a.z & b.z);
        public static bool3 operator |(bool3 a, bool3 b) => new bool3(a.x | b.x, a.y | b.y, a.z | b.z);
        public bool Equals(bool3 other) => x == other.x && y == other.y && z == other.z;
        public override bool Equals(object o) => o is bool3 other && Equals(other);
        /// <summary>
        /// Uses HashCode.Combine, so hashes differ from Unity's math.hash.
        /// </summary>
        public override int GetHashCode() => HashCode.Combine(x, y, z);
        public override string ToString() => $"bool3({x}, {y}, {z})";
    }
}

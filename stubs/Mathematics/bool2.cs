// Stand-in for Unity.Mathematics.bool2 (com.unity.mathematics): 2-component bool vector, the result of vector comparisons.
using System;

namespace Unity.Mathematics
{
    public struct bool2 : IEquatable<bool2>
    {
        public bool x;
        public bool y;

        public bool2(bool x, bool y)
        {
            this.x = x;
            this.y = y;
        }

        public static bool2 operator !(bool2 v) => new bool2(!v.x, !v.y);
        public static bool2 operator &(bool2 a, bool2 b) => new bool2(a.x & b.x, a.y & b.y);
        public static bool2 operator |(bool2 a, bool2 b) => new bool2(a.x | b.x, a.y | b.y);
        public bool Equals(bool2 other) => x == other.x && y == other.y;
        public override bool Equals(object o) => o is bool2 other && Equals(other);
        /// <summary>
        /// Uses HashCode.Combine, so hashes differ from Unity's math.hash.
        /// </summary>
        public override int GetHashCode() => HashCode.Combine(x, y);
        public override string ToString() => $"bool2({x}, {y})";
    }
}

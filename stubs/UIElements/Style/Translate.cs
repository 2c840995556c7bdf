// Stand-in for Unity's UnityEngine.UIElements.Translate (UI Toolkit): a translation style value.
using System;

namespace UnityEngine.UIElements
{
    public struct Translate : IEquatable<Translate>
    {
        public Translate(Length x, Length y) : this(x, y, 0f) { }

        public Translate(Length x, Length y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public Length x { get; set; }
        public Length y { get; set; }
        public float z { get; set; }

        /// <summary>
        /// Plain zeros here; Unity's None() also sets a none flag, so it differs from a zero
        /// translate.
        /// </summary>
        public static Translate None() => new Translate(0f, 0f, 0f);

        public static bool operator ==(Translate lhs, Translate rhs) => lhs.Equals(rhs);
        public static bool operator !=(Translate lhs, Translate rhs) => !lhs.Equals(rhs);
        public bool Equals(Translate other) => x == other.x && y == other.y && z.Equals(other.z);
        public override bool Equals(object obj) => obj is Translate other && Equals(other);
        public override int GetHashCode() => HashCode.Combine(x, y, z);
    }
}

// Stand-in for Unity's UnityEngine.UIElements.Scale (UI Toolkit): a scale style value.
using System;

namespace UnityEngine.UIElements
{
    public struct Scale : IEquatable<Scale>
    {
        public Scale(Vector2 scale) : this(new Vector3(scale.x, scale.y, 1f)) { }

        public Scale(Vector3 scale)
        {
            value = scale;
        }

        public Vector3 value { get; set; }

        /// <summary>
        /// None here is just Vector3.one with no none flag, so it equals new Scale(Vector3.one),
        /// unlike Unity.
        /// </summary>
        public static Scale None() => new Scale(Vector3.one);

        public static bool operator ==(Scale lhs, Scale rhs) => lhs.Equals(rhs);
        public static bool operator !=(Scale lhs, Scale rhs) => !lhs.Equals(rhs);
        public bool Equals(Scale other) => value == other.value;
        public override bool Equals(object obj) => obj is Scale other && Equals(other);
        public override int GetHashCode() => value.GetHashCode();
    }
}

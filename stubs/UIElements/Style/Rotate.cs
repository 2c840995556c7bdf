// Stand-in for Unity's UnityEngine.UIElements.Rotate (UI Toolkit): a rotation style value.
using System;

namespace UnityEngine.UIElements
{
    public struct Rotate : IEquatable<Rotate>
    {
        public Rotate(Angle angle) : this(angle, Vector3.forward) { }

        public Rotate(Angle angle, Vector3 axis)
        {
            this.angle = angle;
            this.axis = axis;
        }

        public Angle angle { get; set; }
        public Vector3 axis { get; set; }

        /// <summary>
        /// None here is a plain zero-degree rotation that equals new Rotate(new Angle(0f)); Unity
        /// marks it with a separate none flag, so the two differ there.
        /// </summary>
        public static Rotate None() => new Rotate(new Angle(0f), Vector3.forward);

        public static implicit operator Rotate(Quaternion quaternion)
        {
            quaternion.ToAngleAxis(out float angle, out Vector3 axis);
            return new Rotate(Angle.Degrees(angle), axis);
        }

        public Quaternion ToQuaternion() => Quaternion.AngleAxis(angle.ToDegrees(), axis);

        public static bool operator ==(Rotate lhs, Rotate rhs) => lhs.Equals(rhs);
        public static bool operator !=(Rotate lhs, Rotate rhs) => !lhs.Equals(rhs);
        public bool Equals(Rotate other) => angle == other.angle && axis == other.axis;
        public override bool Equals(object obj) => obj is Rotate other && Equals(other);
        public override int GetHashCode() => HashCode.Combine(angle, axis);
    }
}

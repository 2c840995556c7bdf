// Stand-in for Unity's UnityEngine.UIElements.Angle (UI Toolkit): an angle in degrees, gradians, radians or turns.
using System;

namespace UnityEngine.UIElements
{
    /// <summary>
    /// Unlike Unity's Angle, this one carries no keyword, so there is no Angle.None() and every
    /// angle is a number with one of four units.
    /// </summary>
    public struct Angle : IEquatable<Angle>
    {
        private float m_Value;
        private AngleUnit m_Unit;

        public Angle(float value) : this(value, AngleUnit.Degree) { }

        public Angle(float value, AngleUnit unit)
        {
            m_Value = value;
            m_Unit = unit;
        }

        public float value { get => m_Value; set => m_Value = value; }
        public AngleUnit unit { get => m_Unit; set => m_Unit = value; }

        public static Angle Degrees(float value) => new Angle(value, AngleUnit.Degree);
        public static Angle Radians(float value) => new Angle(value, AngleUnit.Radian);
        public static Angle Turns(float value) => new Angle(value, AngleUnit.Turn);
        public static Angle Gradians(float value) => new Angle(value, AngleUnit.Gradian);

        public float ToDegrees()
        {
            switch (m_Unit)
            {
                case AngleUnit.Gradian: return m_Value * 360f / 400f;
                case AngleUnit.Radian: return m_Value * 180f / (float)Math.PI;
                case AngleUnit.Turn: return m_Value * 360f;
                default: return m_Value;
            }
        }

        public static implicit operator Angle(float value) => new Angle(value, AngleUnit.Degree);

        public static bool operator ==(Angle lhs, Angle rhs) => lhs.Equals(rhs);
        public static bool operator !=(Angle lhs, Angle rhs) => !lhs.Equals(rhs);
        public bool Equals(Angle other) => m_Value.Equals(other.m_Value) && m_Unit == other.m_Unit;
        public override bool Equals(object obj) => obj is Angle other && Equals(other);
        public override int GetHashCode() => HashCode.Combine(m_Value, m_Unit);
    }
}

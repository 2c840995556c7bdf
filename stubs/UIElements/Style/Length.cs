// Stand-in for Unity's UnityEngine.UIElements.Length (UI Toolkit): a length in pixels or percent, or auto/none.
using System;

namespace UnityEngine.UIElements
{
    public struct Length : IEquatable<Length>
    {
        private enum Mode { Value, Auto, None }

        private float m_Value;
        private LengthUnit m_Unit;
        private Mode m_Mode;

        public Length(float value) : this(value, LengthUnit.Pixel) { }

        public Length(float value, LengthUnit unit)
        {
            m_Value = value;
            m_Unit = unit;
            m_Mode = Mode.Value;
        }

        public float value { get => m_Value; set => m_Value = value; }
        /// <summary>
        /// Setting unit here leaves an Auto or None mode in place, unlike Unity, where the mode is
        /// stored in the unit field, so setting a unit clears Auto or None.
        /// </summary>
        public LengthUnit unit { get => m_Unit; set => m_Unit = value; }

        public static Length Percent(float value) => new Length(value, LengthUnit.Percent);
        public static Length Pixels(float value) => new Length(value, LengthUnit.Pixel);
        public static Length Auto() => new Length { m_Mode = Mode.Auto };
        public static Length None() => new Length { m_Mode = Mode.None };

        public bool IsAuto() => m_Mode == Mode.Auto;
        public bool IsNone() => m_Mode == Mode.None;

        public static implicit operator Length(float value) => new Length(value, LengthUnit.Pixel);

        public static bool operator ==(Length lhs, Length rhs) => lhs.Equals(rhs);
        public static bool operator !=(Length lhs, Length rhs) => !lhs.Equals(rhs);

        public bool Equals(Length other) => m_Value.Equals(other.m_Value) && m_Unit == other.m_Unit && m_Mode == other.m_Mode;
        public override bool Equals(object obj) => obj is Length other && Equals(other);
        public override int GetHashCode() => HashCode.Combine(m_Value, m_Unit, m_Mode);

        public override string ToString()
        {
            if (m_Mode == Mode.Auto) return "auto";
            if (m_Mode == Mode.None) return "none";
            return m_Unit == LengthUnit.Percent ? m_Value + "%" : m_Value + "px";
        }
    }
}

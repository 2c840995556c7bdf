// Stand-in for Unity's UnityEngine.UIElements.StylePropertyName (UI Toolkit): the USS name of a style property, as listed in transition-property.
using System;

namespace UnityEngine.UIElements
{
    public struct StylePropertyName : IEquatable<StylePropertyName>
    {
        private readonly string m_Name;

        public StylePropertyName(string name)
        {
            m_Name = name;
        }

        public static bool IsNullOrEmpty(StylePropertyName propertyName) => string.IsNullOrEmpty(propertyName.m_Name);

        public static implicit operator StylePropertyName(string name) => new StylePropertyName(name);

        public static bool operator ==(StylePropertyName lhs, StylePropertyName rhs) => lhs.Equals(rhs);
        public static bool operator !=(StylePropertyName lhs, StylePropertyName rhs) => !lhs.Equals(rhs);
        public bool Equals(StylePropertyName other) => string.Equals(m_Name, other.m_Name, StringComparison.Ordinal);
        public override bool Equals(object obj) => obj is StylePropertyName other && Equals(other);
        public override int GetHashCode() => m_Name?.GetHashCode() ?? 0;
        public override string ToString() => m_Name;
    }
}

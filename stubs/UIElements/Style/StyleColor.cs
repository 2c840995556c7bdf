// Stand-in for Unity's UnityEngine.UIElements.StyleColor (UI Toolkit): a style value of type Color, or a keyword.
using System;

namespace UnityEngine.UIElements
{
    public struct StyleColor : IStyleValue<Color>, IEquatable<StyleColor>
    {
        private Color m_Value;
        private StyleKeyword m_Keyword;

        public StyleColor(Color v) : this(v, StyleKeyword.Undefined) { }

        public StyleColor(StyleKeyword keyword) : this(default, keyword) { }

        internal StyleColor(Color v, StyleKeyword keyword)
        {
            m_Value = v;
            m_Keyword = keyword;
        }

        public Color value
        {
            get => m_Keyword == StyleKeyword.Undefined ? m_Value : default;
            set
            {
                m_Value = value;
                m_Keyword = StyleKeyword.Undefined;
            }
        }

        public StyleKeyword keyword { get => m_Keyword; set => m_Keyword = value; }

        public static implicit operator StyleColor(StyleKeyword keyword) => new StyleColor(keyword);
        public static implicit operator StyleColor(Color v) => new StyleColor(v);

        public static bool operator ==(StyleColor lhs, StyleColor rhs) => lhs.Equals(rhs);
        public static bool operator !=(StyleColor lhs, StyleColor rhs) => !lhs.Equals(rhs);
        public bool Equals(StyleColor other) => m_Keyword == other.m_Keyword && Equals(m_Value, other.m_Value);
        public override bool Equals(object obj) => obj is StyleColor other && Equals(other);
        public override int GetHashCode() => HashCode.Combine(m_Value, m_Keyword);
        public override string ToString() => m_Keyword == StyleKeyword.Undefined ? Convert.ToString(m_Value) : m_Keyword.ToString();
    }
}

// Stand-in for Unity's UnityEngine.UIElements.StyleScale (UI Toolkit): a style value of type Scale, or a keyword.
using System;

namespace UnityEngine.UIElements
{
    public struct StyleScale : IStyleValue<Scale>, IEquatable<StyleScale>
    {
        private Scale m_Value;
        private StyleKeyword m_Keyword;

        public StyleScale(Scale v) : this(v, StyleKeyword.Undefined) { }

        public StyleScale(StyleKeyword keyword) : this(default, keyword) { }

        internal StyleScale(Scale v, StyleKeyword keyword)
        {
            m_Value = v;
            m_Keyword = keyword;
        }

        public Scale value
        {
            get => m_Keyword == StyleKeyword.Undefined ? m_Value : default;
            set
            {
                m_Value = value;
                m_Keyword = StyleKeyword.Undefined;
            }
        }

        public StyleKeyword keyword { get => m_Keyword; set => m_Keyword = value; }

        public static implicit operator StyleScale(StyleKeyword keyword) => new StyleScale(keyword);
        public static implicit operator StyleScale(Scale v) => new StyleScale(v);

        public static bool operator ==(StyleScale lhs, StyleScale rhs) => lhs.Equals(rhs);
        public static bool operator !=(StyleScale lhs, StyleScale rhs) => !lhs.Equals(rhs);
        public bool Equals(StyleScale other) => m_Keyword == other.m_Keyword && Equals(m_Value, other.m_Value);
        public override bool Equals(object obj) => obj is StyleScale other && Equals(other);
        public override int GetHashCode() => HashCode.Combine(m_Value, m_Keyword);
        public override string ToString() => m_Keyword == StyleKeyword.Undefined ? Convert.ToString(m_Value) : m_Keyword.ToString();
    }
}

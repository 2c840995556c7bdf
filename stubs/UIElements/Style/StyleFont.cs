// Stand-in for Unity's UnityEngine.UIElements.StyleFont (UI Toolkit): a style value of type Font, or a keyword.
using System;

namespace UnityEngine.UIElements
{
    public struct StyleFont : IStyleValue<Font>, IEquatable<StyleFont>
    {
        private Font m_Value;
        private StyleKeyword m_Keyword;

        public StyleFont(Font v) : this(v, StyleKeyword.Undefined) { }

        public StyleFont(StyleKeyword keyword) : this(default, keyword) { }

        internal StyleFont(Font v, StyleKeyword keyword)
        {
            m_Value = v;
            m_Keyword = keyword;
        }

        public Font value
        {
            get => m_Keyword == StyleKeyword.Undefined ? m_Value : default;
            set
            {
                m_Value = value;
                m_Keyword = StyleKeyword.Undefined;
            }
        }

        public StyleKeyword keyword { get => m_Keyword; set => m_Keyword = value; }

        public static implicit operator StyleFont(StyleKeyword keyword) => new StyleFont(keyword);
        public static implicit operator StyleFont(Font v) => new StyleFont(v);

        public static bool operator ==(StyleFont lhs, StyleFont rhs) => lhs.Equals(rhs);
        public static bool operator !=(StyleFont lhs, StyleFont rhs) => !lhs.Equals(rhs);
        public bool Equals(StyleFont other) => m_Keyword == other.m_Keyword && Equals(m_Value, other.m_Value);
        public override bool Equals(object obj) => obj is StyleFont other && Equals(other);
        public override int GetHashCode() => HashCode.Combine(m_Value, m_Keyword);
        public override string ToString() => m_Keyword == StyleKeyword.Undefined ? Convert.ToString(m_Value) : m_Keyword.ToString();
    }
}

// Stand-in for Unity's UnityEngine.UIElements.StyleInt (UI Toolkit): a style value of type int, or a keyword.
using System;

namespace UnityEngine.UIElements
{
    public struct StyleInt : IStyleValue<int>, IEquatable<StyleInt>
    {
        private int m_Value;
        private StyleKeyword m_Keyword;

        public StyleInt(int v) : this(v, StyleKeyword.Undefined) { }

        public StyleInt(StyleKeyword keyword) : this(default, keyword) { }

        internal StyleInt(int v, StyleKeyword keyword)
        {
            m_Value = v;
            m_Keyword = keyword;
        }

        public int value
        {
            get => m_Keyword == StyleKeyword.Undefined ? m_Value : default;
            set
            {
                m_Value = value;
                m_Keyword = StyleKeyword.Undefined;
            }
        }

        public StyleKeyword keyword { get => m_Keyword; set => m_Keyword = value; }

        public static implicit operator StyleInt(StyleKeyword keyword) => new StyleInt(keyword);
        public static implicit operator StyleInt(int v) => new StyleInt(v);

        public static bool operator ==(StyleInt lhs, StyleInt rhs) => lhs.Equals(rhs);
        public static bool operator !=(StyleInt lhs, StyleInt rhs) => !lhs.Equals(rhs);
        public bool Equals(StyleInt other) => m_Keyword == other.m_Keyword && Equals(m_Value, other.m_Value);
        public override bool Equals(object obj) => obj is StyleInt other && Equals(other);
        public override int GetHashCode() => HashCode.Combine(m_Value, m_Keyword);
        public override string ToString() => m_Keyword == StyleKeyword.Undefined ? Convert.ToString(m_Value) : m_Keyword.ToString();
    }
}

// Stand-in for Unity's UnityEngine.UIElements.StyleTranslate (UI Toolkit): a style value of type Translate, or a keyword.
using System;

namespace UnityEngine.UIElements
{
    public struct StyleTranslate : IStyleValue<Translate>, IEquatable<StyleTranslate>
    {
        private Translate m_Value;
        private StyleKeyword m_Keyword;

        public StyleTranslate(Translate v) : this(v, StyleKeyword.Undefined) { }

        public StyleTranslate(StyleKeyword keyword) : this(default, keyword) { }

        internal StyleTranslate(Translate v, StyleKeyword keyword)
        {
            m_Value = v;
            m_Keyword = keyword;
        }

        public Translate value
        {
            get => m_Keyword == StyleKeyword.Undefined ? m_Value : default;
            set
            {
                m_Value = value;
                m_Keyword = StyleKeyword.Undefined;
            }
        }

        public StyleKeyword keyword { get => m_Keyword; set => m_Keyword = value; }

        public static implicit operator StyleTranslate(StyleKeyword keyword) => new StyleTranslate(keyword);
        public static implicit operator StyleTranslate(Translate v) => new StyleTranslate(v);

        public static bool operator ==(StyleTranslate lhs, StyleTranslate rhs) => lhs.Equals(rhs);
        public static bool operator !=(StyleTranslate lhs, StyleTranslate rhs) => !lhs.Equals(rhs);
        public bool Equals(StyleTranslate other) => m_Keyword == other.m_Keyword && Equals(m_Value, other.m_Value);
        public override bool Equals(object obj) => obj is StyleTranslate other && Equals(other);
        public override int GetHashCode() => HashCode.Combine(m_Value, m_Keyword);
        public override string ToString() => m_Keyword == StyleKeyword.Undefined ? Convert.ToString(m_Value) : m_Keyword.ToString();
    }
}

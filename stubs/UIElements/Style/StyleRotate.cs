// Stand-in for Unity's UnityEngine.UIElements.StyleRotate (UI Toolkit): a style value of type Rotate, or a keyword.
using System;

namespace UnityEngine.UIElements
{
    public struct StyleRotate : IStyleValue<Rotate>, IEquatable<StyleRotate>
    {
        private Rotate m_Value;
        private StyleKeyword m_Keyword;

        public StyleRotate(Rotate v) : this(v, StyleKeyword.Undefined) { }

        public StyleRotate(StyleKeyword keyword) : this(default, keyword) { }

        internal StyleRotate(Rotate v, StyleKeyword keyword)
        {
            m_Value = v;
            m_Keyword = keyword;
        }

        public Rotate value
        {
            get => m_Keyword == StyleKeyword.Undefined ? m_Value : default;
            set
            {
                m_Value = value;
                m_Keyword = StyleKeyword.Undefined;
            }
        }

        public StyleKeyword keyword { get => m_Keyword; set => m_Keyword = value; }

        public static implicit operator StyleRotate(StyleKeyword keyword) => new StyleRotate(keyword);
        public static implicit operator StyleRotate(Rotate v) => new StyleRotate(v);

        public static bool operator ==(StyleRotate lhs, StyleRotate rhs) => lhs.Equals(rhs);
        public static bool operator !=(StyleRotate lhs, StyleRotate rhs) => !lhs.Equals(rhs);
        public bool Equals(StyleRotate other) => m_Keyword == other.m_Keyword && Equals(m_Value, other.m_Value);
        public override bool Equals(object obj) => obj is StyleRotate other && Equals(other);
        public override int GetHashCode() => HashCode.Combine(m_Value, m_Keyword);
        public override string ToString() => m_Keyword == StyleKeyword.Undefined ? Convert.ToString(m_Value) : m_Keyword.ToString();
    }
}

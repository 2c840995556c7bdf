// Stand-in for Unity's UnityEngine.UIElements.StyleFloat (UI Toolkit): a style value of type float, or a keyword.
using System;

namespace UnityEngine.UIElements
{
    public struct StyleFloat : IStyleValue<float>, IEquatable<StyleFloat>
    {
        private float m_Value;
        private StyleKeyword m_Keyword;

        public StyleFloat(float v) : this(v, StyleKeyword.Undefined) { }

        public StyleFloat(StyleKeyword keyword) : this(default, keyword) { }

        internal StyleFloat(float v, StyleKeyword keyword)
        {
            m_Value = v;
            m_Keyword = keyword;
        }

        public float value
        {
            get => m_Keyword == StyleKeyword.Undefined ? m_Value : default;
            set
            {
                m_Value = value;
                m_Keyword = StyleKeyword.Undefined;
            }
        }

        public StyleKeyword keyword { get => m_Keyword; set => m_Keyword = value; }

        public static implicit operator StyleFloat(StyleKeyword keyword) => new StyleFloat(keyword);
        public static implicit operator StyleFloat(float v) => new StyleFloat(v);

        public static bool operator ==(StyleFloat lhs, StyleFloat rhs) => lhs.Equals(rhs);
        public static bool operator !=(StyleFloat lhs, StyleFloat rhs) => !lhs.Equals(rhs);
        public bool Equals(StyleFloat other) => m_Keyword == other.m_Keyword && Equals(m_Value, other.m_Value);
        public override bool Equals(object obj) => obj is StyleFloat other && Equals(other);
        public override int GetHashCode() => HashCode.Combine(m_Value, m_Keyword);
        public override string ToString() => m_Keyword == StyleKeyword.Undefined ? Convert.ToString(m_Value) : m_Keyword.ToString();
    }
}

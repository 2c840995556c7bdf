// Stand-in for Unity's UnityEngine.UIElements.StyleEnum (UI Toolkit): a style value of type T, or a keyword.
using System;

namespace UnityEngine.UIElements
{
    public struct StyleEnum<T> : IStyleValue<T>, IEquatable<StyleEnum<T>> where T : struct, IConvertible
    {
        private T m_Value;
        private StyleKeyword m_Keyword;

        public StyleEnum(T v) : this(v, StyleKeyword.Undefined) { }

        public StyleEnum(StyleKeyword keyword) : this(default, keyword) { }

        internal StyleEnum(T v, StyleKeyword keyword)
        {
            m_Value = v;
            m_Keyword = keyword;
        }

        public T value
        {
            get => m_Keyword == StyleKeyword.Undefined ? m_Value : default;
            set
            {
                m_Value = value;
                m_Keyword = StyleKeyword.Undefined;
            }
        }

        public StyleKeyword keyword { get => m_Keyword; set => m_Keyword = value; }

        public static implicit operator StyleEnum<T>(StyleKeyword keyword) => new StyleEnum<T>(keyword);
        public static implicit operator StyleEnum<T>(T v) => new StyleEnum<T>(v);

        public static bool operator ==(StyleEnum<T> lhs, StyleEnum<T> rhs) => lhs.Equals(rhs);
        public static bool operator !=(StyleEnum<T> lhs, StyleEnum<T> rhs) => !lhs.Equals(rhs);
        public bool Equals(StyleEnum<T> other) => m_Keyword == other.m_Keyword && Equals(m_Value, other.m_Value);
        public override bool Equals(object obj) => obj is StyleEnum<T> other && Equals(other);
        public override int GetHashCode() => HashCode.Combine(m_Value, m_Keyword);
        public override string ToString() => m_Keyword == StyleKeyword.Undefined ? Convert.ToString(m_Value) : m_Keyword.ToString();
    }
}

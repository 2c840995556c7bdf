// Stand-in for Unity's UnityEngine.UIElements.StyleLength (UI Toolkit): a style value of type Length, or a keyword.
using System;

namespace UnityEngine.UIElements
{
    public struct StyleLength : IStyleValue<Length>, IEquatable<StyleLength>
    {
        private Length m_Value;
        private StyleKeyword m_Keyword;

        public StyleLength(Length v) : this(v, StyleKeyword.Undefined) { }

        public StyleLength(StyleKeyword keyword) : this(default, keyword) { }

        /// <summary>
        /// The keyword is kept as given, and the value setter always clears it; Unity's StyleLength
        /// turns an auto or none Length into the Auto or None keyword in both places.
        /// </summary>
        internal StyleLength(Length v, StyleKeyword keyword)
        {
            m_Value = v;
            m_Keyword = keyword;
        }

        public StyleLength(float v) : this(new Length(v), StyleKeyword.Undefined) { }

        public Length value
        {
            get => m_Keyword == StyleKeyword.Undefined ? m_Value : default;
            set
            {
                m_Value = value;
                m_Keyword = StyleKeyword.Undefined;
            }
        }

        public StyleKeyword keyword { get => m_Keyword; set => m_Keyword = value; }

        public static implicit operator StyleLength(StyleKeyword keyword) => new StyleLength(keyword);
        public static implicit operator StyleLength(Length v) => new StyleLength(v);
        public static implicit operator StyleLength(float v) => new StyleLength(new Length(v));

        public static bool operator ==(StyleLength lhs, StyleLength rhs) => lhs.Equals(rhs);
        public static bool operator !=(StyleLength lhs, StyleLength rhs) => !lhs.Equals(rhs);
        public bool Equals(StyleLength other) => m_Keyword == other.m_Keyword && Equals(m_Value, other.m_Value);
        public override bool Equals(object obj) => obj is StyleLength other && Equals(other);
        public override int GetHashCode() => HashCode.Combine(m_Value, m_Keyword);
        public override string ToString() => m_Keyword == StyleKeyword.Undefined ? Convert.ToString(m_Value) : m_Keyword.ToString();
    }
}

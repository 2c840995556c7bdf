// Stand-in for Unity's UnityEngine.UIElements.StyleList<T> (UI Toolkit): a style value holding a list (transition properties, durations, easings), or a keyword.
using System;
using System.Collections.Generic;

namespace UnityEngine.UIElements
{
    public struct StyleList<T> : IStyleValue<List<T>>, IEquatable<StyleList<T>>
    {
        private List<T> m_Value;
        private StyleKeyword m_Keyword;

        public StyleList(List<T> v)
        {
            m_Value = v;
            m_Keyword = StyleKeyword.Undefined;
        }

        public StyleList(StyleKeyword keyword)
        {
            m_Value = null;
            m_Keyword = keyword;
        }

        public List<T> value
        {
            get => m_Keyword == StyleKeyword.Undefined ? m_Value : null;
            set
            {
                m_Value = value;
                m_Keyword = StyleKeyword.Undefined;
            }
        }

        public StyleKeyword keyword { get => m_Keyword; set => m_Keyword = value; }

        public static implicit operator StyleList<T>(StyleKeyword keyword) => new StyleList<T>(keyword);
        public static implicit operator StyleList<T>(List<T> v) => new StyleList<T>(v);

        public static bool operator ==(StyleList<T> lhs, StyleList<T> rhs) => lhs.Equals(rhs);
        public static bool operator !=(StyleList<T> lhs, StyleList<T> rhs) => !lhs.Equals(rhs);
        /// <summary>
        /// Lists match only when they are the same object here; Unity's StyleList compares them
        /// element by element, so separate lists with equal contents are equal there.
        /// </summary>
        public bool Equals(StyleList<T> other) => m_Keyword == other.m_Keyword && ReferenceEquals(m_Value, other.m_Value);
        public override bool Equals(object obj) => obj is StyleList<T> other && Equals(other);
        public override int GetHashCode() => HashCode.Combine(m_Value, m_Keyword);
    }
}

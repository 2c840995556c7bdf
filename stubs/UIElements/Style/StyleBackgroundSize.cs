// Stand-in for Unity's UnityEngine.UIElements.StyleBackgroundSize (UI Toolkit): a style value of type BackgroundSize, or a keyword.
using System;

namespace UnityEngine.UIElements
{
    /// <summary>
    /// This stub has no ToString override, so it prints the type name, unlike Unity's, which shows
    /// the value or keyword.
    /// </summary>
    public struct StyleBackgroundSize : IStyleValue<BackgroundSize>, IEquatable<StyleBackgroundSize>
    {
        private BackgroundSize m_Value;
        private StyleKeyword m_Keyword;

        public StyleBackgroundSize(BackgroundSize v)
        {
            m_Value = v;
            m_Keyword = StyleKeyword.Undefined;
        }

        public StyleBackgroundSize(StyleKeyword keyword)
        {
            m_Value = default;
            m_Keyword = keyword;
        }

        public BackgroundSize value
        {
            get => m_Keyword == StyleKeyword.Undefined ? m_Value : default;
            set
            {
                m_Value = value;
                m_Keyword = StyleKeyword.Undefined;
            }
        }

        public StyleKeyword keyword { get => m_Keyword; set => m_Keyword = value; }

        public static implicit operator StyleBackgroundSize(StyleKeyword keyword) => new StyleBackgroundSize(keyword);
        public static implicit operator StyleBackgroundSize(BackgroundSize v) => new StyleBackgroundSize(v);

        public static bool operator ==(StyleBackgroundSize lhs, StyleBackgroundSize rhs) => lhs.Equals(rhs);
        public static bool operator !=(StyleBackgroundSize lhs, StyleBackgroundSize rhs) => !lhs.Equals(rhs);
        public bool Equals(StyleBackgroundSize other) => m_Keyword == other.m_Keyword && m_Value == other.m_Value;
        public override bool Equals(object obj) => obj is StyleBackgroundSize other && Equals(other);
        public override int GetHashCode() => HashCode.Combine(m_Value, m_Keyword);
    }
}

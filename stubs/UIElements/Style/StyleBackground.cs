// Stand-in for Unity's UnityEngine.UIElements.StyleBackground (UI Toolkit): a style value of type Background, or a keyword.
using System;

namespace UnityEngine.UIElements
{
    public struct StyleBackground : IStyleValue<Background>, IEquatable<StyleBackground>
    {
        private Background m_Value;
        private StyleKeyword m_Keyword;

        public StyleBackground(Background v) : this(v, StyleKeyword.Undefined) { }

        public StyleBackground(StyleKeyword keyword) : this(default, keyword) { }

        internal StyleBackground(Background v, StyleKeyword keyword)
        {
            m_Value = v;
            m_Keyword = keyword;
        }

        public StyleBackground(Texture2D v) : this(Background.FromTexture2D(v), StyleKeyword.Undefined) { }

        public StyleBackground(Sprite v) : this(Background.FromSprite(v), StyleKeyword.Undefined) { }

        public StyleBackground(VectorImage v) : this(Background.FromVectorImage(v), StyleKeyword.Undefined) { }

        public Background value
        {
            get => m_Keyword == StyleKeyword.Undefined ? m_Value : default;
            set
            {
                m_Value = value;
                m_Keyword = StyleKeyword.Undefined;
            }
        }

        public StyleKeyword keyword { get => m_Keyword; set => m_Keyword = value; }

        public static implicit operator StyleBackground(StyleKeyword keyword) => new StyleBackground(keyword);
        public static implicit operator StyleBackground(Background v) => new StyleBackground(v);
        public static implicit operator StyleBackground(Texture2D v) => new StyleBackground(v);
        public static implicit operator StyleBackground(Sprite v) => new StyleBackground(v);

        public static bool operator ==(StyleBackground lhs, StyleBackground rhs) => lhs.Equals(rhs);
        public static bool operator !=(StyleBackground lhs, StyleBackground rhs) => !lhs.Equals(rhs);
        public bool Equals(StyleBackground other) => m_Keyword == other.m_Keyword && Equals(m_Value, other.m_Value);
        public override bool Equals(object obj) => obj is StyleBackground other && Equals(other);
        public override int GetHashCode() => HashCode.Combine(m_Value, m_Keyword);
        public override string ToString() => m_Keyword == StyleKeyword.Undefined ? Convert.ToString(m_Value) : m_Keyword.ToString();
    }
}

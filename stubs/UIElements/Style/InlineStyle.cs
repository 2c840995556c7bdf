// Stand-in for Unity's UnityEngine.UIElements inline style storage (UI Toolkit): holds what code sets on element.style; no layout uses it.
namespace UnityEngine.UIElements
{
    /// <summary>
    /// Only the setters for bottom, display, height, left, position, right, top and width tell the
    /// owner about a change. Every other property is just stored. In Unity, any inline style change
    /// marks the element for a new style pass.
    /// </summary>
    internal sealed class InlineStyle : IStyle
    {
        private readonly VisualElement _owner;

        internal InlineStyle(VisualElement owner)
        {
            _owner = owner;
        }

        public StyleEnum<Align> alignContent { get; set; } = StyleKeyword.Null;

        public StyleEnum<Align> alignItems { get; set; } = StyleKeyword.Null;

        public StyleEnum<Align> alignSelf { get; set; } = StyleKeyword.Null;

        public StyleColor backgroundColor { get; set; } = StyleKeyword.Null;

        public StyleBackground backgroundImage { get; set; } = StyleKeyword.Null;

        public StyleBackgroundSize backgroundSize { get; set; } = StyleKeyword.Null;

        public StyleColor borderBottomColor { get; set; } = StyleKeyword.Null;

        public StyleFloat borderBottomWidth { get; set; } = StyleKeyword.Null;

        public StyleLength borderBottomLeftRadius { get; set; } = StyleKeyword.Null;

        public StyleLength borderBottomRightRadius { get; set; } = StyleKeyword.Null;

        public StyleColor borderLeftColor { get; set; } = StyleKeyword.Null;

        public StyleFloat borderLeftWidth { get; set; } = StyleKeyword.Null;

        public StyleColor borderRightColor { get; set; } = StyleKeyword.Null;

        public StyleFloat borderRightWidth { get; set; } = StyleKeyword.Null;

        public StyleColor borderTopColor { get; set; } = StyleKeyword.Null;

        public StyleFloat borderTopWidth { get; set; } = StyleKeyword.Null;

        public StyleLength borderTopLeftRadius { get; set; } = StyleKeyword.Null;

        public StyleLength borderTopRightRadius { get; set; } = StyleKeyword.Null;

        private StyleLength _bottom = StyleKeyword.Null;
        public StyleLength bottom { get => _bottom; set { _bottom = value; _owner.OnInlineGeometryStyleChanged(); } }

        public StyleColor color { get; set; } = StyleKeyword.Null;

        private StyleEnum<DisplayStyle> _display = StyleKeyword.Null;
        public StyleEnum<DisplayStyle> display { get => _display; set { _display = value; _owner.OnInlineGeometryStyleChanged(); } }

        public StyleLength flexBasis { get; set; } = StyleKeyword.Null;

        public StyleEnum<FlexDirection> flexDirection { get; set; } = StyleKeyword.Null;

        public StyleFloat flexGrow { get; set; } = StyleKeyword.Null;

        public StyleFloat flexShrink { get; set; } = StyleKeyword.Null;

        public StyleEnum<Wrap> flexWrap { get; set; } = StyleKeyword.Null;

        public StyleLength fontSize { get; set; } = StyleKeyword.Null;

        private StyleLength _height = StyleKeyword.Null;
        public StyleLength height { get => _height; set { _height = value; _owner.OnInlineGeometryStyleChanged(); } }

        public StyleEnum<Justify> justifyContent { get; set; } = StyleKeyword.Null;

        private StyleLength _left = StyleKeyword.Null;
        public StyleLength left { get => _left; set { _left = value; _owner.OnInlineGeometryStyleChanged(); } }

        public StyleLength letterSpacing { get; set; } = StyleKeyword.Null;

        public StyleLength marginBottom { get; set; } = StyleKeyword.Null;

        public StyleLength marginLeft { get; set; } = StyleKeyword.Null;

        public StyleLength marginRight { get; set; } = StyleKeyword.Null;

        public StyleLength marginTop { get; set; } = StyleKeyword.Null;

        public StyleLength maxHeight { get; set; } = StyleKeyword.Null;

        public StyleLength maxWidth { get; set; } = StyleKeyword.Null;

        public StyleLength minHeight { get; set; } = StyleKeyword.Null;

        public StyleLength minWidth { get; set; } = StyleKeyword.Null;

        public StyleFloat opacity { get; set; } = StyleKeyword.Null;

        public StyleEnum<Overflow> overflow { get; set; } = StyleKeyword.Null;

        public StyleLength paddingBottom { get; set; } = StyleKeyword.Null;

        public StyleLength paddingLeft { get; set; } = StyleKeyword.Null;

        public StyleLength paddingRight { get; set; } = StyleKeyword.Null;

        public StyleLength paddingTop { get; set; } = StyleKeyword.Null;

        private StyleEnum<Position> _position = StyleKeyword.Null;
        public StyleEnum<Position> position { get => _position; set { _position = value; _owner.OnInlineGeometryStyleChanged(); } }

        private StyleLength _right = StyleKeyword.Null;
        public StyleLength right { get => _right; set { _right = value; _owner.OnInlineGeometryStyleChanged(); } }

        public StyleRotate rotate { get; set; } = StyleKeyword.Null;

        public StyleScale scale { get; set; } = StyleKeyword.Null;

        public StyleEnum<TextOverflow> textOverflow { get; set; } = StyleKeyword.Null;

        private StyleLength _top = StyleKeyword.Null;
        public StyleLength top { get => _top; set { _top = value; _owner.OnInlineGeometryStyleChanged(); } }

        public StyleList<TimeValue> transitionDelay { get; set; } = StyleKeyword.Null;

        public StyleList<TimeValue> transitionDuration { get; set; } = StyleKeyword.Null;

        public StyleList<StylePropertyName> transitionProperty { get; set; } = StyleKeyword.Null;

        public StyleList<EasingFunction> transitionTimingFunction { get; set; } = StyleKeyword.Null;

        public StyleTranslate translate { get; set; } = StyleKeyword.Null;

        public StyleColor unityBackgroundImageTintColor { get; set; } = StyleKeyword.Null;

        public StyleFont unityFont { get; set; } = StyleKeyword.Null;

        public StyleEnum<FontStyle> unityFontStyleAndWeight { get; set; } = StyleKeyword.Null;

        public StyleEnum<Visibility> visibility { get; set; } = StyleKeyword.Null;

        public StyleEnum<WhiteSpace> whiteSpace { get; set; } = StyleKeyword.Null;

        private StyleLength _width = StyleKeyword.Null;
        public StyleLength width { get => _width; set { _width = value; _owner.OnInlineGeometryStyleChanged(); } }

        public StyleLength wordSpacing { get; set; } = StyleKeyword.Null;
    }
}

// Stand-in for Unity's UnityEngine.UIElements resolved style (UI Toolkit): inline style values (pixels) or defaults; there is no style sheet cascade or layout.
namespace UnityEngine.UIElements
{
    internal sealed class ResolvedStyle : IResolvedStyle
    {
        private readonly VisualElement _owner;

        internal ResolvedStyle(VisualElement owner)
        {
            _owner = owner;
        }

        private IStyle S => _owner.style;

        /// <summary>
        /// A length is used only when it is a plain pixel value. Percent, auto, none and every
        /// keyword give the fallback instead. So a width of Length.Percent(50) reads as
        /// _owner.layout.width here, while Unity resolves percentages through its layout.
        /// </summary>
        private static float Px(StyleLength v, float fallback) => v.keyword == StyleKeyword.Undefined && v.value.unit == LengthUnit.Pixel && !v.value.IsAuto() && !v.value.IsNone() ? v.value.value : fallback;
        private static float F(StyleFloat v, float fallback) => v.keyword == StyleKeyword.Undefined ? v.value : fallback;
        private static T E<T>(StyleEnum<T> v, T fallback) where T : struct, System.IConvertible => v.keyword == StyleKeyword.Undefined ? v.value : fallback;
        private static Color C(StyleColor v, Color fallback) => v.keyword == StyleKeyword.Undefined ? v.value : fallback;
        private static T V<T>(IStyleValue<T> v, T fallback) => v.keyword == StyleKeyword.Undefined ? v.value : fallback;

        public Align alignContent => E(S.alignContent, Align.FlexStart);
        public Align alignItems => E(S.alignItems, Align.Stretch);
        public Align alignSelf => E(S.alignSelf, Align.Auto);
        public Color backgroundColor => C(S.backgroundColor, default);
        public Background backgroundImage => V(S.backgroundImage, default);
        public float borderBottomWidth => F(S.borderBottomWidth, 0f);
        public float borderLeftWidth => F(S.borderLeftWidth, 0f);
        public float borderRightWidth => F(S.borderRightWidth, 0f);
        public float borderTopWidth => F(S.borderTopWidth, 0f);
        public float bottom => Px(S.bottom, float.NaN);
        public Color color => C(S.color, Color.black);
        public DisplayStyle display => E(S.display, DisplayStyle.Flex);
        public float flexGrow => F(S.flexGrow, 0f);
        public float flexShrink => F(S.flexShrink, 1f);
        public FlexDirection flexDirection => E(S.flexDirection, FlexDirection.Column);
        public float fontSize => Px(S.fontSize, 12f);
        public float height => Px(S.height, _owner.layout.height);
        public Justify justifyContent => E(S.justifyContent, Justify.FlexStart);
        public float left => Px(S.left, _owner.layout.x);
        public float marginBottom => Px(S.marginBottom, 0f);
        public float marginLeft => Px(S.marginLeft, 0f);
        public float marginRight => Px(S.marginRight, 0f);
        public float marginTop => Px(S.marginTop, 0f);
        public float opacity => F(S.opacity, 1f);
        public float paddingBottom => Px(S.paddingBottom, 0f);
        public float paddingLeft => Px(S.paddingLeft, 0f);
        public float paddingRight => Px(S.paddingRight, 0f);
        public float paddingTop => Px(S.paddingTop, 0f);
        public Position position => E(S.position, Position.Relative);
        public float right => Px(S.right, float.NaN);
        public Rotate rotate => V(S.rotate, Rotate.None());
        public Scale scale => V(S.scale, Scale.None());
        public float top => Px(S.top, _owner.layout.y);
        public Translate translate => V(S.translate, Translate.None());
        public Color unityBackgroundImageTintColor => C(S.unityBackgroundImageTintColor, Color.white);
        public Visibility visibility => E(S.visibility, Visibility.Visible);
        public float width => Px(S.width, _owner.layout.width);
        public StyleFloat maxHeight => S.maxHeight.keyword == StyleKeyword.Undefined && S.maxHeight.value.unit == LengthUnit.Pixel ? new StyleFloat(S.maxHeight.value.value) : new StyleFloat(StyleKeyword.None);
        public StyleFloat maxWidth => S.maxWidth.keyword == StyleKeyword.Undefined && S.maxWidth.value.unit == LengthUnit.Pixel ? new StyleFloat(S.maxWidth.value.value) : new StyleFloat(StyleKeyword.None);
        public StyleFloat minHeight => S.minHeight.keyword == StyleKeyword.Undefined && S.minHeight.value.unit == LengthUnit.Pixel ? new StyleFloat(S.minHeight.value.value) : new StyleFloat(StyleKeyword.Auto);
        public StyleFloat minWidth => S.minWidth.keyword == StyleKeyword.Undefined && S.minWidth.value.unit == LengthUnit.Pixel ? new StyleFloat(S.minWidth.value.value) : new StyleFloat(StyleKeyword.Auto);
    }
}

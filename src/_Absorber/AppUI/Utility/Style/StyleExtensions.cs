/*
 * Fluent setters for UI Toolkit inline styles. Every method writes to element.style and returns
 * the same element typed as T, so a chain such as new Label().FlexGrow().Padding(4, 8, 4,
 * 8).Background(Color.black) keeps the concrete type throughout. Inline values override style
 * sheet values until reset to StyleKeyword.Null. Most helpers are thin shortcuts that forward to a
 * general setter with a fixed enum value.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UIElements;

namespace _Absorber.AppUI.Utility.Style
{
    /// <summary>
    /// Inline style setters. Each writes one or more properties of <c>element.style</c> and returns
    /// the element, so calls can be chained while building a tree.
    /// </summary>
    public static class StyleExtensions
    {
        // ---------- display / visibility ----------

        /// <summary>With no argument the element is shown (flex).</summary>
        public static T Display<T>(this T element, DisplayStyle display = DisplayStyle.Flex) where T : VisualElement
        {
            // Display None removes the element from layout, unlike SetVisibility, which keeps its
            // space.
            element.style.display = display;
            return element;
        }

        public static T DisplayNone<T>(this T element) where T : VisualElement => element.Display(DisplayStyle.None);

        public static T DisplayFlex<T>(this T element) where T : VisualElement => element.Display(DisplayStyle.Flex);

        public static T SetVisibility<T>(this T element, Visibility visibility) where T : VisualElement
        {
            element.style.visibility = visibility;
            return element;
        }

        public static T Opacity<T>(this T element, float opacity) where T : VisualElement
        {
            // The value is stored as given; no clamping is done here.
            element.style.opacity = opacity;
            return element;
        }

        /// <summary>
        /// Governs whether children outside the element's box are drawn.
        /// </summary>
        public static T SetOverflow<T>(this T element, Overflow overflow) where T : VisualElement
        {
            element.style.overflow = overflow;
            return element;
        }

        /// <summary>
        /// Hidden clips children to the element's box.
        /// </summary>
        public static T OverflowHidden<T>(this T element) where T : VisualElement => element.SetOverflow(Overflow.Hidden);

        public static T OverflowVisible<T>(this T element) where T : VisualElement => element.SetOverflow(Overflow.Visible);

        // ---------- flex ----------

        /// <summary>With no argument the element grows (1).</summary>
        public static T FlexGrow<T>(this T element, float flexGrow = 1f) where T : VisualElement
        {
            // A float converts implicitly to StyleFloat, so FlexGrow() gives grow 1 and
            // FlexGrow(0) stops growing.
            element.style.flexGrow = flexGrow;
            return element;
        }

        /// <summary>
        /// Zero keeps the element from shrinking below its basis when space runs short.
        /// </summary>
        public static T FlexShrink<T>(this T element, float flexShrink) where T : VisualElement
        {
            element.style.flexShrink = flexShrink;
            return element;
        }

        public static T SetFlexDirection<T>(this T element, FlexDirection direction) where T : VisualElement
        {
            element.style.flexDirection = direction;
            return element;
        }

        /// <summary>
        /// Only a row shortcut is provided; column and reverse directions go through
        /// SetFlexDirection.
        /// </summary>
        public static T FlexDirectionRow<T>(this T element) where T : VisualElement => element.SetFlexDirection(FlexDirection.Row);

        public static T SetFlexWrap<T>(this T element, Wrap wrap) where T : VisualElement
        {
            element.style.flexWrap = wrap;
            return element;
        }

        /// <summary>
        /// Aligns children on the cross axis, while AlignSelf overrides that for this element
        /// alone.
        /// </summary>
        public static T AlignItems<T>(this T element, Align align) where T : VisualElement
        {
            element.style.alignItems = align;
            return element;
        }

        public static T AlignItemsCenter<T>(this T element) where T : VisualElement => element.AlignItems(Align.Center);

        public static T AlignSelf<T>(this T element, Align align) where T : VisualElement
        {
            element.style.alignSelf = align;
            return element;
        }

        /// <summary>
        /// AlignContent affects only wrapped lines, so it matters together with SetFlexWrap.
        /// </summary>
        public static T AlignContent<T>(this T element, Align align) where T : VisualElement
        {
            element.style.alignContent = align;
            return element;
        }

        /// <summary>
        /// Distributes children along the main axis set by the flex direction.
        /// </summary>
        public static T JustifyContent<T>(this T element, Justify justify) where T : VisualElement
        {
            element.style.justifyContent = justify;
            return element;
        }

        public static T JustifyContentCenter<T>(this T element) where T : VisualElement => element.JustifyContent(Justify.Center);

        /// <summary>
        /// SpaceAround gives each child equal space on both of its sides along the main axis.
        /// </summary>
        public static T JustifyContentSpaceAround<T>(this T element) where T : VisualElement => element.JustifyContent(Justify.SpaceAround);

        // ---------- size ----------
        // A StyleLength takes a length, a number of pixels or a keyword (Null hands the size back to the style sheets).

        public static T Width<T>(this T element, StyleLength width) where T : VisualElement
        {
            // A float here converts to a pixel length, so Width(120) gives 120 px.
            element.style.width = width;
            return element;
        }

        public static T Height<T>(this T element, StyleLength height) where T : VisualElement
        {
            element.style.height = height;
            return element;
        }

        /// <summary>
        /// Percent of the parent's width: WidthPercent(50) sets Length.Percent(50).
        /// </summary>
        public static T WidthPercent<T>(this T element, float percent) where T : VisualElement => element.Width(Length.Percent(percent));

        public static T FullWidth<T>(this T element) where T : VisualElement => element.WidthPercent(100f);

        /// <summary>
        /// There is no HeightPercent counterpart; other percentages go through
        /// Height(Length.Percent(p)).
        /// </summary>
        public static T FullHeight<T>(this T element) where T : VisualElement => element.Height(Length.Percent(100f));

        /// <summary>
        /// Min and max limits bound whatever size layout settles on; each accepts the same
        /// StyleLength forms as Width and Height.
        /// </summary>
        public static T MinWidth<T>(this T element, StyleLength minWidth) where T : VisualElement
        {
            element.style.minWidth = minWidth;
            return element;
        }

        public static T MaxWidth<T>(this T element, StyleLength maxWidth) where T : VisualElement
        {
            element.style.maxWidth = maxWidth;
            return element;
        }

        public static T MinHeight<T>(this T element, StyleLength minHeight) where T : VisualElement
        {
            element.style.minHeight = minHeight;
            return element;
        }

        public static T MaxHeight<T>(this T element, StyleLength maxHeight) where T : VisualElement
        {
            element.style.maxHeight = maxHeight;
            return element;
        }

        // ---------- position ----------

        public static T AbsolutePosition<T>(this T element) where T : VisualElement
        {
            // The enum is named in full because this class's own Position methods would otherwise
            // take the name.
            element.style.position = UnityEngine.UIElements.Position.Absolute;
            return element;
        }

        /// <summary>The same offset on every side.</summary>
        public static T Position<T>(this T element, float offset) where T : VisualElement
        {
            // With an absolute position, Position(0) stretches the element over its parent's whole
            // box.
            element.style.top = offset;
            element.style.right = offset;
            element.style.bottom = offset;
            element.style.left = offset;
            return element;
        }

        /// <summary>
        /// Sets only left and top; right and bottom keep whatever they had.
        /// </summary>
        public static T Position<T>(this T element, float left, float top) where T : VisualElement
        {
            element.style.left = left;
            element.style.top = top;
            return element;
        }

        /// <summary>
        /// The single-side setters leave the other offsets untouched.
        /// </summary>
        public static T PositionLeft<T>(this T element, float left) where T : VisualElement
        {
            element.style.left = left;
            return element;
        }

        public static T PositionTop<T>(this T element, float top) where T : VisualElement
        {
            element.style.top = top;
            return element;
        }

        public static T PositionBottom<T>(this T element, float bottom) where T : VisualElement
        {
            element.style.bottom = bottom;
            return element;
        }

        public static T PositionPercentLeft<T>(this T element, float percent) where T : VisualElement
        {
            // The offset is a share of the parent's width, so 25 places the left edge a quarter of
            // the way across.
            element.style.left = Length.Percent(percent);
            return element;
        }

        // ---------- box ----------

        /// <summary>Padding of the top, left, bottom and right sides.</summary>
        public static T Padding<T>(this T element, float top, float left, float bottom, float right) where T : VisualElement
        {
            // Arguments go top, left, bottom, right, not the clockwise top, right, bottom, left of
            // CSS shorthand, so Padding(1, 2, 3, 4) puts 2 on the left.
            element.style.paddingTop = top;
            element.style.paddingLeft = left;
            element.style.paddingBottom = bottom;
            element.style.paddingRight = right;
            return element;
        }

        /// <summary>Margin of the top, left, bottom and right sides.</summary>
        public static T Margin<T>(this T element, float top, float left, float bottom, float right) where T : VisualElement
        {
            // Same argument order as Padding: Margin(0, 10, 0, 0) adds 10 px on the left only.
            element.style.marginTop = top;
            element.style.marginLeft = left;
            element.style.marginBottom = bottom;
            element.style.marginRight = right;
            return element;
        }

        /// <summary>Corner radii in the order top-left, top-right, bottom-left, bottom-right.</summary>
        public static T BorderRadius<T>(this T element, float topLeft, float topRight, float bottomLeft, float bottomRight) where T : VisualElement
        {
            element.style.borderTopLeftRadius = topLeft;
            element.style.borderTopRightRadius = topRight;
            element.style.borderBottomLeftRadius = bottomLeft;
            element.style.borderBottomRightRadius = bottomRight;
            return element;
        }

        /// <summary>
        /// One color for all four sides; widths are set separately, for example by BorderPercent.
        /// </summary>
        public static T BorderColor<T>(this T element, Color color) where T : VisualElement
        {
            element.style.borderTopColor = color;
            element.style.borderRightColor = color;
            element.style.borderBottomColor = color;
            element.style.borderLeftColor = color;
            return element;
        }

        /// <summary>
        /// Border widths as a percentage of the element's current size: the left and right borders
        /// of its width, the top and bottom borders of its height.
        /// </summary>
        public static T BorderPercent<T>(this T element, float percent) where T : VisualElement
        {
            // layout.size holds the last computed size and is NaN before the first layout pass.
            var size = element.layout.size;
            // Example: a 200 by 50 element with percent 10 gets 20 px left and right and 5 px top
            // and bottom; a side not yet laid out gets 0.
            var horizontal = float.IsNaN(size.x) ? 0f : size.x * percent / 100f;
            var vertical = float.IsNaN(size.y) ? 0f : size.y * percent / 100f;
            // The widths are a snapshot; a later resize does not recompute them.
            element.style.borderLeftWidth = horizontal;
            element.style.borderRightWidth = horizontal;
            element.style.borderTopWidth = vertical;
            element.style.borderBottomWidth = vertical;
            return element;
        }

        // ---------- background ----------

        public static T Background<T>(this T element, Color color) where T : VisualElement
        {
            // Only the background color changes; an image set earlier stays and is drawn above it.
            element.style.backgroundColor = color;
            return element;
        }

        public static T Background<T>(this T element, Texture2D texture) where T : VisualElement
        {
            // Each image overload wraps its source in a StyleBackground, replacing any previous
            // image.
            element.style.backgroundImage = new StyleBackground(texture);
            return element;
        }

        public static T Background<T>(this T element, Sprite sprite) where T : VisualElement
        {
            element.style.backgroundImage = new StyleBackground(sprite);
            return element;
        }

        public static T Background<T>(this T element, RenderTexture texture) where T : VisualElement
        {
            // The Background type is named in full because this class's Background methods would
            // otherwise take the name.
            element.style.backgroundImage = new StyleBackground(UnityEngine.UIElements.Background.FromRenderTexture(texture));
            return element;
        }

        /// <summary>A keyword background: <see cref="StyleKeyword.None"/> removes the image, <see cref="StyleKeyword.Null"/> hands it back to the style sheets.</summary>
        public static T Background<T>(this T element, StyleKeyword keyword) where T : VisualElement
        {
            element.style.backgroundImage = keyword;
            return element;
        }

        public static T BackgroundImageSizeType<T>(this T element, BackgroundSizeType sizeType) where T : VisualElement
        {
            // Only a size type is set, with no explicit lengths.
            element.style.backgroundSize = new BackgroundSize(sizeType);
            return element;
        }

        // ---------- transitions ----------

        /// <summary>The USS names of the transitioned properties, matched by index with durations, delays and easings.</summary>
        public static T SetTransitionProperty<T>(this T element, IEnumerable<string> properties) where T : VisualElement
        {
            // Each sequence is enumerated once into a list, so a lazy query runs at call time.
            element.style.transitionProperty = properties.Select(p => new StylePropertyName(p)).ToList();
            return element;
        }

        /// <summary>Durations in milliseconds.</summary>
        public static T TransitionDuration<T>(this T element, IEnumerable<float> durationsMs) where T : VisualElement
        {
            // Example: durations of 250 and 500 become 250 ms and 500 ms for the first and second
            // property named by SetTransitionProperty.
            element.style.transitionDuration = durationsMs.Select(d => new TimeValue(d, TimeUnit.Millisecond)).ToList();
            return element;
        }

        /// <summary>Delays in milliseconds.</summary>
        public static T SetTransitionDelay<T>(this T element, IEnumerable<float> delaysMs) where T : VisualElement
        {
            // Delays pair with properties by the same index as durations.
            element.style.transitionDelay = delaysMs.Select(d => new TimeValue(d, TimeUnit.Millisecond)).ToList();
            return element;
        }

        public static T EasingFunction<T>(this T element, IEnumerable<EasingMode> easings) where T : VisualElement
        {
            // Easing modes also pair by index with the transition properties.
            element.style.transitionTimingFunction = easings.Select(e => new EasingFunction(e)).ToList();
            return element;
        }
    }
}

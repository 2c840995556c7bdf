// Stand-in for Doozy's Doozy.Runtime.UIElements.Extensions visual element extensions the project calls: style and enabled-state helpers.
using UnityEngine.UIElements;

namespace Doozy.Runtime.UIElements.Extensions
{
    /// <summary>
    /// Chainable helpers that each set a style or the enabled state on the element and return that
    /// same element.
    /// </summary>
    public static class VisualElementExtensions
    {
        public static T SetStyleMinHeight<T>(this T target, float value) where T : VisualElement
        {
            target.style.minHeight = value;
            return target;
        }

        public static T DisableElement<T>(this T target) where T : VisualElement
        {
            target.SetEnabled(false);
            return target;
        }

        public static T EnableElement<T>(this T target) where T : VisualElement
        {
            target.SetEnabled(true);
            return target;
        }

        public static bool IsEnabled<T>(this T target) where T : VisualElement => target.enabledSelf;
    }
}

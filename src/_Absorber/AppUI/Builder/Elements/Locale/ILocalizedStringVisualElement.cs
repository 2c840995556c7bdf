/*
 * Element whose displayed text comes from a settable, readable localized string.
 */
using UnityEngine.Localization;

namespace _Absorber.AppUI.Builder.Elements.Locale
{
    public interface ILocalizedStringVisualElement
    {
        LocalizedString LocalizedText { set; get; }
    }
}

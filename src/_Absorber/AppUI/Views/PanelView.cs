/*
 * Keeps a UIDocument's theme, text direction and direction style class in line with the selected
 * locale. OnEnable applies the current locale at once and then follows changes. OnDisable removes
 * the class and stops listening.
 */
using _Absorber.AppUI.Utility;
using Ulink.Runtime;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.Localization.Settings;
using UnityEngine.UIElements;

namespace _Absorber.AppUI.Views
{
    public class PanelView : MonoBehaviour
    {
        [SerializeField]
        private UIDocument document;

        [SerializeField]
        private ThemeStyleSheet rtlTheme;

        [SerializeField]
        private ThemeStyleSheet ltrTheme;

        private VisualElement Root => document.rootVisualElement;

        private StyleEntryProperty _localeStyle;

        protected virtual void OnEnable()
        {
            _localeStyle = new StyleEntryProperty(document.rootVisualElement);
            LocalizationSettings.Instance.OnSelectedLocaleChanged += OnLocaleChanged;
            OnLocaleChanged(LocalizationSettings.Instance.GetSelectedLocale());
        }

        protected virtual void OnDisable()
        {
            // Setting null removes the direction class from the root before the property is
            // dropped.
            if (_localeStyle != null) _localeStyle.StyleEntry = null;

            _localeStyle = null;
            LocalizationSettings.Instance.OnSelectedLocaleChanged -= OnLocaleChanged;
        }

        protected virtual void OnLocaleChanged(Locale locale)
        {
            // The theme is set on the PanelSettings asset, so every document sharing that asset
            // switches with it.
            document.panelSettings.themeStyleSheet = locale.Identifier.CultureInfo.TextInfo.IsRightToLeft ? rtlTheme : ltrTheme;
            Root.languageDirection = locale.Identifier.CultureInfo.TextInfo.IsRightToLeft
                ? LanguageDirection.RTL
                : LanguageDirection.LTR;

            // Skipped when the property is null, as it is after OnDisable.
            if (_localeStyle != null) _localeStyle.StyleEntry = Root.languageDirection == LanguageDirection.LTR ? Style_Variables.Ltr : Style_Variables.Rtl;
        }
    }
}

using UnityEngine.Localization;
using UnityEngine.Localization.Settings;

namespace CalriNia.Player.Ares
{
    /// <summary>The project's localization settings: the locales the app offers (its language setting is an index into them).</summary>
    public static class LocalizationScene
    {
        internal static readonly string[] Codes = { "en", "de" };

        public static void Build()
        {
            // A start after a quit in the same process finds the quit session's locale assets destroyed (a new process has none).
            LocalizationSettings.AvailableLocales.Locales.RemoveAll(locale => locale == null);
            foreach (var code in Codes)
                if (LocalizationSettings.AvailableLocales.GetLocale(new LocaleIdentifier(code)) == null)
                    LocalizationSettings.AvailableLocales.AddLocale(Locale.CreateLocale(code));
        }
    }
}

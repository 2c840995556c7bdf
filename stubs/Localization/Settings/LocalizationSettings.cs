// Stand-in for Unity's UnityEngine.Localization.Settings.LocalizationSettings (Unity Localization): the selected locale, the available locales and the string database.
using System;
using System.Globalization;

namespace UnityEngine.Localization.Settings
{
    public class LocalizationSettings : ScriptableObject
    {
        private static LocalizationSettings s_Instance;

        private readonly LocalesProvider m_AvailableLocales = new LocalesProvider();
        private readonly LocalizedStringDatabase m_StringDatabase = new LocalizedStringDatabase();
        private Locale m_SelectedLocale;

        public event Action<Locale> OnSelectedLocaleChanged;

        public static event Action<Locale> SelectedLocaleChanged
        {
            add => Instance.OnSelectedLocaleChanged += value;
            remove => Instance.OnSelectedLocaleChanged -= value;
        }

        public static LocalizationSettings Instance
        {
            get => s_Instance ??= CreateInstance<LocalizationSettings>();
            set => s_Instance = value;
        }

        public static bool HasSettings => s_Instance != null || Instance != null;

        public static ILocalesProvider AvailableLocales
        {
            get => Instance.m_AvailableLocales;
        }

        public static LocalizedStringDatabase StringDatabase => Instance.m_StringDatabase;

        public static Locale SelectedLocale
        {
            get => Instance.GetSelectedLocale();
            set => Instance.SetSelectedLocale(value);
        }

        public static Locale ProjectLocale { get; set; }

        public ILocalesProvider GetAvailableLocales() => m_AvailableLocales;

        public LocalizedStringDatabase GetStringDatabase() => m_StringDatabase;

        /// <summary>The selected locale; when none was chosen yet, the one matching the system culture, else the first available.</summary>
        public Locale GetSelectedLocale()
        {
            if (m_SelectedLocale == null && m_AvailableLocales.Locales.Count > 0)
            {
                Locale startup = null;
                // Tries the current UI culture and then each of its parent cultures (for example
                // en-GB, then en) before falling back to ProjectLocale and then the first
                // available locale. Unity instead runs the settings' startup locale selectors in
                // their listed order.
                for (CultureInfo c = CultureInfo.CurrentUICulture; c != null && !string.IsNullOrEmpty(c.Name) && startup == null; c = c.Parent)
                    startup = m_AvailableLocales.GetLocale(new LocaleIdentifier(c.Name));
                m_SelectedLocale = startup ?? ProjectLocale ?? m_AvailableLocales.Locales[0];
            }
            return m_SelectedLocale;
        }

        public void SetSelectedLocale(Locale locale)
        {
            if (ReferenceEquals(m_SelectedLocale, locale))
                return;
            m_SelectedLocale = locale;
            OnSelectedLocaleChanged?.Invoke(locale);
        }
    }
}

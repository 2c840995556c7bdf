// Stand-in for Unity's UnityEngine.Localization.Settings.LocalesProvider (Unity Localization): the locales the app offers; the host adds them.
using System.Collections.Generic;

namespace UnityEngine.Localization.Settings
{
    public class LocalesProvider : ILocalesProvider
    {
        private readonly List<Locale> m_Locales = new List<Locale>();

        public List<Locale> Locales => m_Locales;

        public Locale GetLocale(LocaleIdentifier id)
        {
            foreach (Locale l in m_Locales)
            {
                if (l != null && l.Identifier.Equals(id))
                    return l;
            }
            return null;
        }

        public Locale GetLocale(string code) => GetLocale(new LocaleIdentifier(code));

        public Locale GetLocale(SystemLanguage systemLanguage) => GetLocale(new LocaleIdentifier(systemLanguage));

        public void AddLocale(Locale locale)
        {
            if (locale == null || GetLocale(locale.Identifier) != null)
                return;
            m_Locales.Add(locale);
            m_Locales.Sort();
        }

        public bool RemoveLocale(Locale locale) => m_Locales.Remove(locale);
    }
}

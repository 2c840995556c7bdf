// Stand-in for Unity's UnityEngine.Localization.Locale (Unity Localization): a language the app can show.
using System;
using System.Globalization;

namespace UnityEngine.Localization
{
    public class Locale : ScriptableObject, IEquatable<Locale>, IComparable<Locale>
    {
        private LocaleIdentifier m_Identifier;
        private string m_LocaleName;

        public LocaleIdentifier Identifier
        {
            get => m_Identifier;
            set => m_Identifier = value;
        }

        public string LocaleName
        {
            get => !string.IsNullOrEmpty(m_LocaleName) ? m_LocaleName : m_Identifier.CultureInfo?.EnglishName ?? m_Identifier.Code;
            set => m_LocaleName = value;
        }

        public ushort SortOrder { get; set; }

        public IFormatProvider Formatter
        {
            get => m_Identifier.CultureInfo ?? CultureInfo.InvariantCulture;
        }

        public static Locale CreateLocale(string code) => CreateLocale(new LocaleIdentifier(code));

        public static Locale CreateLocale(SystemLanguage language) => CreateLocale(new LocaleIdentifier(language));

        public static Locale CreateLocale(CultureInfo cultureInfo) => CreateLocale(new LocaleIdentifier(cultureInfo));

        public static Locale CreateLocale(LocaleIdentifier identifier)
        {
            Locale locale = CreateInstance<Locale>();
            locale.m_Identifier = identifier;
            locale.name = locale.LocaleName;
            return locale;
        }

        public bool Equals(Locale other) => other is not null && m_Identifier.Equals(other.m_Identifier);

        public int CompareTo(Locale other) => other is null ? 1 : SortOrder != other.SortOrder ? SortOrder.CompareTo(other.SortOrder) : string.CompareOrdinal(LocaleName, other.LocaleName);

        public override string ToString() => LocaleName;
    }
}

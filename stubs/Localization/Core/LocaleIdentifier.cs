// Stand-in for Unity's UnityEngine.Localization.LocaleIdentifier (Unity Localization): a locale code (e.g. "en", "de-DE") and its culture.
using System;
using System.Globalization;

namespace UnityEngine.Localization
{
    [Serializable]
    public struct LocaleIdentifier : IEquatable<LocaleIdentifier>, IComparable<LocaleIdentifier>
    {
        private string m_Code;
        private CultureInfo m_CultureInfo;

        public LocaleIdentifier(string code)
        {
            m_Code = code ?? string.Empty;
            m_CultureInfo = null;
        }

        public LocaleIdentifier(CultureInfo culture)
        {
            m_Code = culture?.Name ?? string.Empty;
            m_CultureInfo = culture;
        }

        public LocaleIdentifier(SystemLanguage systemLanguage) : this(CodeFor(systemLanguage)) { }

        public string Code => m_Code ?? string.Empty;

        public CultureInfo CultureInfo
        {
            get
            {
                if (m_CultureInfo == null && !string.IsNullOrEmpty(m_Code))
                {
                    try
                    {
                        m_CultureInfo = CultureInfo.GetCultureInfo(m_Code);
                    }
                    catch (CultureNotFoundException)
                    {
                        m_CultureInfo = null;
                    }
                }
                return m_CultureInfo;
            }
        }

        private static string CodeFor(SystemLanguage language)
        {
            string name = language.ToString();
            switch (name)
            {
                case "ChineseSimplified": return "zh-Hans";
                case "ChineseTraditional": return "zh-Hant";
                case "Chinese": return "zh";
                case "SerboCroatian": return "hr";
                case "Unknown": return string.Empty;
            }
            // Finds the code by matching the English names of neutral cultures, so the result
            // depends on the runtime's culture data, while Unity maps each SystemLanguage through
            // a fixed table.
            foreach (CultureInfo c in CultureInfo.GetCultures(CultureTypes.NeutralCultures))
            {
                if (string.Equals(c.EnglishName, name, StringComparison.OrdinalIgnoreCase))
                    return c.Name;
            }
            return string.Empty;
        }

        public static implicit operator LocaleIdentifier(string code) => new LocaleIdentifier(code);
        public static implicit operator LocaleIdentifier(CultureInfo culture) => new LocaleIdentifier(culture);
        public static implicit operator LocaleIdentifier(SystemLanguage systemLanguage) => new LocaleIdentifier(systemLanguage);

        public static bool operator ==(LocaleIdentifier l1, LocaleIdentifier l2) => l1.Equals(l2);
        public static bool operator !=(LocaleIdentifier l1, LocaleIdentifier l2) => !l1.Equals(l2);

        public bool Equals(LocaleIdentifier other) => string.Equals(Code, other.Code, StringComparison.OrdinalIgnoreCase);
        public override bool Equals(object obj) => obj is LocaleIdentifier other && Equals(other);
        public override int GetHashCode() => Code.ToLowerInvariant().GetHashCode();
        public int CompareTo(LocaleIdentifier other) => string.Compare(CultureInfo?.EnglishName ?? Code, other.CultureInfo?.EnglishName ?? other.Code, StringComparison.Ordinal);
        public override string ToString() => $"{(CultureInfo != null ? CultureInfo.EnglishName : "Custom")}({Code})";
    }
}

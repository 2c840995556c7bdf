/*
 * Builds ready-made GenericDropdowns, each with a localized label, a fixed list of choices, a
 * starting index and a formatter for display text. Yes/no text comes from the button strings,
 * affiliation and quality text from their own localized tables, and aspect ratio text from
 * AspectRatioExtensions.ToString. The formatters call GetLocalizedString each time they run, so
 * the text reflects the locale at the moment an entry is drawn.
 */
using System;
using System.Linq;
using _Absorber.AppUI.Components.Field.Control.Text.DropdownInput;
using _Absorber.AppUI.Components.Field.Utils.Enums;
using _Absorber.Core.Services.NatoSymbology;
using UnityEngine.Localization;

namespace _Absorber.AppUI.Components.Field.PresetFields
{
    public static class LocalizedDropdownPresets
    {
        public static GenericDropdown<bool> YesNoDropdown(LocalizedString label)
        {
            GenericDropdown<bool> dropdown = new()
            {
                LocalizedText = label
            };

            dropdown.choices.Add(true);
            dropdown.choices.Add(false);

            // Index 0 is true, so Yes starts selected.
            dropdown.index = 0;

            dropdown.Formatter = val => { return val ? Locale_Buttons.Yes.GetLocalizedString() : Locale_Buttons.No.GetLocalizedString(); };

            return dropdown;
        }

        public static GenericDropdown<SymbolStandardIdentity> AffiliationDropdown(LocalizedString label)
        {
            GenericDropdown<SymbolStandardIdentity> dropdown = new()
            {
                LocalizedText = label
            };
        
            // Only Friend, Hostile, Neutral and Unknown can be picked here, even though the
            // formatter names seven identities.
            dropdown.choices.Add(SymbolStandardIdentity.Friend);
            dropdown.choices.Add(SymbolStandardIdentity.Hostile);
            dropdown.choices.Add(SymbolStandardIdentity.Neutral);
            dropdown.choices.Add(SymbolStandardIdentity.Unknown);
        
            // Friend starts selected.
            dropdown.index = 0;
        
            dropdown.Formatter = AffiliationFormatter;

            return dropdown;
        }

        private static string AffiliationFormatter(SymbolStandardIdentity affiliation)
        {
            // Any identity outside the seven named cases throws ArgumentOutOfRangeException while
            // the dropdown is formatting it.
            return affiliation switch
            {
                SymbolStandardIdentity.Pending => Locale_SymbolIdentification.Pending.GetLocalizedString(),
                SymbolStandardIdentity.Unknown => Locale_SymbolIdentification.Unknown.GetLocalizedString(),
                SymbolStandardIdentity.AssumeFriend => Locale_SymbolIdentification.AssumeFriend.GetLocalizedString(),
                SymbolStandardIdentity.Friend => Locale_SymbolIdentification.Friend.GetLocalizedString(),
                SymbolStandardIdentity.Neutral => Locale_SymbolIdentification.Neutral.GetLocalizedString(),
                SymbolStandardIdentity.SuspectedJoker => Locale_SymbolIdentification.SuspectedJoker.GetLocalizedString(),
                SymbolStandardIdentity.Hostile => Locale_SymbolIdentification.Hostile.GetLocalizedString(),
                _ => throw new ArgumentOutOfRangeException(nameof(affiliation), affiliation, null),
            };
        }

        public static GenericDropdown<AspectRatio> AspectRatioDropdown(LocalizedString label)
        {
            GenericDropdown<AspectRatio> dropdown = new()
            {
                LocalizedText = label,
                choices = Enum.GetValues(typeof(AspectRatio)).Cast<AspectRatio>().ToList(),
                index = 0,
                Formatter = AspectRatioExtensions.ToString
            };

            return dropdown;
        }

        public static GenericDropdown<Quality> QualityDropdown(LocalizedString label)
        {
            GenericDropdown<Quality> dropdown = new()
            {
                LocalizedText = label,
                choices = Enum.GetValues(typeof(Quality)).Cast<Quality>().ToList(),
                index = 2,
                Formatter = QualityFormatter
            };

            return dropdown;
        }
    
        private static string QualityFormatter(Quality quality)
        {
            // Any Quality value other than Low, Medium, High or Ultra throws when the dropdown
            // formats it.
            return quality switch
            {
                Quality.Low => Locale_Quality.Low.GetLocalizedString(),
                Quality.Medium => Locale_Quality.Medium.GetLocalizedString(),
                Quality.High => Locale_Quality.High.GetLocalizedString(),
                Quality.Ultra => Locale_Quality.Ultra.GetLocalizedString(),
                _ => throw new ArgumentOutOfRangeException(nameof(quality), quality, null),
            };
        }
    }
}

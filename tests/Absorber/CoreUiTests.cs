/*
 * Registers a Units string table for English at run time and checks that the Locale_Units
 * accessors find their entries through the shared keys and format their arguments. Tables are
 * cleared and the locale reset in finally, so later tests in the shared collection start with no
 * tables.
 */
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.Localization.Settings;
using UnityEngine.Localization.Tables;
using Xunit;

namespace Tests.Absorber
{
    // 030's generated Locale_* accessors.
    [Collection(AbsorberEngineCollection.Name)]
    public class CoreUiTests : AbsorberEngineTest
    {
        [Fact]
        public void LocaleAccessorsLookUpTheirTableEntryAndFormatArguments()
        {
            var english = Locale.CreateLocale("en");
            var shared = ScriptableObject.CreateInstance<SharedTableData>();
            shared.TableCollectionName = "Units";
            shared.TableCollectionNameGuid = new System.Guid("ec9689bf-aeb6-b684-4821-59971dae92f6");
            // The entries added to the table below use the same ids as these keys; that link is
            // how each accessor reaches its text.
            shared.AddKey("AreaValue", 1748600631296);
            shared.AddKey("LengthLabel", 22720032768);
            var table = ScriptableObject.CreateInstance<StringTable>();
            table.SharedData = shared;
            table.LocaleIdentifier = english.Identifier;
            table.AddEntry(1748600631296, "{0} km²");
            table.AddEntry(22720032768, "Length");
            LocalizationSettings.StringDatabase.RegisterTable(table);
            LocalizationSettings.SelectedLocale = english;
            try
            {
                Assert.Equal("Length", Locale_Units.LengthLabel.GetLocalizedString());
                // The argument 2.5 fills the {0} in "{0} km²", which gives "2.5 km²".
                Assert.Equal("2.5 km²", Locale_Units.AreaValue.GetLocalizedString(2.5));
            }
            finally
            {
                LocalizationSettings.StringDatabase.ClearTables();
                LocalizationSettings.SelectedLocale = null;
            }
        }
    }
}

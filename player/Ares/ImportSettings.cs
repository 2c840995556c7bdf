using System;
using System.Collections.Generic;
using CalriNia.ARES.GlobalGUI.DropDowns;
using CalriNia.ARES.Systems.ApplicationSettings;
using CalriNia.Services.ApplicationSettingsProvider;
using CalriNia.VeldeLin.Definitions.ApplicationSettingsProvider;
using CalriNia.VeldeLin.Utilities.TypeUtils;

namespace CalriNia.Player.Ares
{
    /// <summary>
    /// The "Import" settings category: for each CAD file type the player imports (glTF), the scale, up vector and import unit the
    /// loading cube's drop-downs offer and the CAD file importer reads (a choice by index: 1:1 scale, Y up, metre).
    /// </summary>
    public static class ImportSettings
    {
        /// <summary>The scale choices in the order of CADFileImporter's scale index.</summary>
        static readonly string[] Scales = { "1000:1", "100:1", "10:1", "1:1", "1:10", "1:100", "1:1000" };

        public static BaseCategorySettingsContainerConfiguration Category()
        {
            var category = AresConfigurations.SettingsCategory("Import",
                ("GLTFScale", SettingsValueTypes.Enumeration, 3), ("GLTFUpVector", SettingsValueTypes.Enumeration, (int)UpVector.Y),
                ("GLTFImportUnit", SettingsValueTypes.Enumeration, (int)ImportUnit.Meter));
            var items = category.DetermineSettings();
            ((ARESSettingsItem)items["GLTFScale"]).EnumValue = DropDown(Scales);
            ((ARESSettingsItem)items["GLTFUpVector"]).EnumValue = DropDown(Enum.GetNames(typeof(UpVector)));
            ((ARESSettingsItem)items["GLTFImportUnit"]).EnumValue = DropDown(Enum.GetNames(typeof(ImportUnit)));
            return category;
        }

        static DropDownEnum DropDown(IEnumerable<string> texts)
        {
            var entries = new List<DropDownItemContainer>();
            foreach (var text in texts) entries.Add(new DropDownItemContainer { Text = text, UseLocaID = false, UseIcon = false });
            return new DropDownEnum(entries);
        }
    }
}

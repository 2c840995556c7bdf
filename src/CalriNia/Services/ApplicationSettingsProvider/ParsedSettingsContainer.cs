using CalriNia.VeldeLin.Definitions.ApplicationSettingsProvider;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace CalriNia.Services.ApplicationSettingsProvider
{
    /// <summary> Typed values of a <see cref="ISettingsContainer"/> </summary>
    public class ParsedSettingsContainer : IParsedSettingsContainer
    {
        /// <summary> Settings are located in the multi user category? </summary>
        public bool IsMultiUserSettings => Category.Equals("MultiUser");
        /// <summary> The category of the settings in the container </summary>
        public string Category { get; }
        /// <summary> The settings in a dictionary </summary>
        public ReadOnlyDictionary<string, object> Settings { get; }

        /// <summary> Constructor </summary>
        /// <param name="settingsContainer"> A container to get the category and settings from </param>
        public ParsedSettingsContainer(ICategorySettingsContainer settingsContainer)
        {
            // A null Category makes IsMultiUserSettings throw, and that comparison is
            // case-sensitive.
            Category = settingsContainer.Category;
            Dictionary<string, object> settings = new Dictionary<string, object>();

            foreach (KeyValuePair<string, ISettingsItem> keyValue in settingsContainer.SettingsRaw)
            {
                // Button items carry no setting value and are left out.
                if(keyValue.Value.SettingValueTypes != SettingsValueTypes.Button) 
                {
                    // Keyed by each item's own Key, not the dictionary key; two items with the
                    // same Key throw. Values are read once here, so later changes to the items are
                    // not seen.
                    settings.Add(keyValue.Value.Key, keyValue.Value.Value);
                }          
            }

            Settings = new ReadOnlyDictionary<string, object>(settings);
        }
    }
}

/*
 * Wraps a category configuration as a runtime settings container. Settings are not copied:
 * SettingsRaw asks the configuration every time, so reads and writes act on the configuration's
 * own items. The typed getter and setter both require the key to exist and the item's ValueType to
 * equal T exactly. On a mismatch they log an error and return false. A successful set also marks
 * the container dirty.
 */
using System;
using System.Collections.Generic;
using CalriNia.Services.ApplicationSettingsProvider;
using UnityEngine;
using UnityEngine.Localization;
using CalriNia.VeldeLin.Definitions.ApplicationSettingsProvider;
using CalriNia.ARES.GlobalGUI.DropDowns;
using Microsoft.MixedReality.Toolkit;
using UnityEngine.Scripting;

namespace CalriNia.ARES.Systems.ApplicationSettings
{
    [Serializable]
    [Preserve]
    public class CategorySettingsContainer : BaseCategorySettingsContainer
    {
        #region Public Methods
        public override ICategorySettingsContainerConfiguration SettingsContainerConfiguration => _settingsContainerConfiguration;
        public override string Category => _categoryName;
        /// <summary>
        /// Each access goes back to the configuration, which builds its dictionary once and then
        /// returns that cached instance.
        /// </summary>
        public override Dictionary<string, ISettingsItem> SettingsRaw => DetermineSettings();
        public override bool IsDirty 
        {
            get => _isDirty;
            set=> _isDirty = value;
        }
        public Texture2D HeaderIcon;
        public LocalizedString CategoryTitleString;
        public LocalizedString ContentTitleString;
        private bool _isDirty;
        #endregion
        #region Construct
        public CategorySettingsContainer(ICategorySettingsContainerConfiguration settingsContainerConfiguration) :
            base(settingsContainerConfiguration)
        {
            _settingsContainerConfiguration = settingsContainerConfiguration;
            _categoryName = settingsContainerConfiguration.Category;
        }
        #endregion
        #region Settings methods
        private Dictionary<string, ISettingsItem> DetermineSettings()
        {
            return _settingsContainerConfiguration.DetermineSettings();
        }
        /// <summary>
        /// Both checks must pass. For example, an item whose ValueType is int fails for T = float,
        /// even though the value could be converted.
        /// </summary>
        private bool DetermineSettingsItem<T>(string key, out ARESSettingsItem item)
        {
            if (!(SettingsRaw.ContainsKey(key)))
            {
                Debug.LogError($"Settings doesn't contain a value with key: {key}");
                item = null;
                return false;
            }
            // The cast assumes every item in the dictionary is an ARESSettingsItem.
            var determinedItem = (ARESSettingsItem)SettingsRaw[key];
            if (determinedItem.ValueType != typeof(T)) 
            { 
                Debug.LogError($"Return type doesn't match with value type.");
                item = null;
                return false;
            }
            item = determinedItem;
            return true;
        }
        public override bool TrySetSettingsValue<T>(string key, T value)
        {
            if (!DetermineSettingsItem<T>(key, out var item))
            {
                return false;
            }
            item.Value = value;
            // The dirty flag is set only after a value has been written; a rejected key or type
            // leaves it unchanged.
            _isDirty = true;
            return true;
        }
        [Preserve]
        public override bool TryGetSettingsValue<T>(string key, out T value)
        {
            // On failure the caller gets default(T), for example 0 for int or null for string.
            value = default;
            if (!DetermineSettingsItem<T>(key, out var item)) 
            {
                return false;
            }
            value = (T)item.Value;
            return true;
        }
        public override List<string> GetSettingKeys()
        {
            // A new list is returned, so callers can change it without touching the settings
            // dictionary.
            return new List<string>(SettingsRaw.Keys);
        }
        #endregion
        #region Overrides of Object
        /// <summary>
        /// Returns a string that represents the current object.
        /// </summary>
        /// <returns>
        /// A string that represents the current object.
        /// </returns>
        public override string ToString()
        {
            return $"CategorySettingContainer: {Category}";
        }
        #endregion
    }
}

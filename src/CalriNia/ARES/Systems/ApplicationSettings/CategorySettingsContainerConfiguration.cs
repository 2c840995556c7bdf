/*
 * Holds one settings category as an asset: a name, a list of items, a header icon and localized
 * titles. DetermineSettings turns the item list into a key-to-item dictionary on first use and
 * then returns that same dictionary, so items edited in the list afterwards are not picked up.
 * ARESSettingsItem adds the GUI-facing data to each base item: dropdown enums, a custom prefab,
 * interaction flags and a localized label.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using CalriNia.VeldeLin.Definitions.ApplicationSettingsProvider;
using CalriNia.Services.ApplicationSettingsProvider;
using CalriNia.ARES.GlobalGUI.DropDowns;
using UnityEngine.Localization;

namespace CalriNia.ARES.Systems.ApplicationSettings
{
    [CreateAssetMenu(fileName = "CategorySettingsContainerConfiguration", menuName = "CalriNia/Services/Application Settings Provider/Category Settings Container Configuration", order = 13)]
    public class CategorySettingsContainerConfiguration : BaseCategorySettingsContainerConfiguration, ICategorySettingsContainerConfiguration
    {
        #region Public Methods

        public override string Category => _categoryName;

        public override Dictionary<string, ISettingsItem> DetermineSettings()
        {

            // The dictionary is built only once; later calls return the cached instance.
            if (_settingsRaw == null)
            {
                _settingsRaw = new Dictionary<string, ISettingsItem>();

                foreach (var setting in _settings)
                {
                    if (_settingsRaw.ContainsKey(setting.Key))
                    {
                        // A duplicate key is only warned about. The indexer below overwrites, so
                        // the later item in the list wins; two "Volume" entries leave the second
                        // one.
                        Debug.LogWarning($"Duplicated key values (Key: {setting.Key}) in setting (Category: {Category})");
                    }
                    _settingsRaw[setting.Key] = setting;
                }
            }

            return _settingsRaw;
        }
        public Texture2D HeaderIcon;
        public LocalizedString CategoryTitleString;
        public LocalizedString ContentTitleString;
        #endregion

        #region Private Fields
        [SerializeField] private string _categoryName = "ContainerName";
        [SerializeField] private List<ARESSettingsItem> _settings = new List<ARESSettingsItem>();
        private Dictionary<string, ISettingsItem > _settingsRaw;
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
    [Serializable]
    public class ARESSettingsItem : BaseSettingsItem
    {
        public DropDownEnum EnumValue;
        public List<DropDownEnum> MultiEnumValue;

        [Tooltip("In Custom settings you can instantiate your own custom UI prefab and save the values in non-exposed settings key-values")]
        public GameObject CustomPrefab;

        public bool isInteractable = true;
        public bool isController;
        public bool isHiddenable;
        public int TriggerIndex;
 
        /// <summary>
        /// This is hidden in the Inspector and defaults to true, so items use localization unless
        /// code turns it off.
        /// </summary>
        [HideInInspector] public bool UseLocalization = true;
        public LocalizedString SettingsItemLocalizedString;
    }
}

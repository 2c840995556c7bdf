/*
 * ScriptableObject profile that can be created from the asset menu and supplies a
 * SettingMenuGUIElement as the base prefab that the settings controller instantiates.
 */
using UnityEngine;
using UnityEngine.Serialization;

namespace CalriNia.ARES.Systems.ApplicationSettings
{
    [CreateAssetMenu(menuName = "CalriNia/ARES/Settings Menu GUI Profile",
                     fileName = "SettingsMenuGUIProfile")]
    public class SettingMenuGUIProfile : ARESSettingsGUIProfile<SettingsManager>
    {
        /// <summary>
        /// FormerlySerializedAs lets assets saved with the _settingsMenuGUIElement name still load
        /// into this field.
        /// </summary>
        [FormerlySerializedAs ("_settingsMenuGUIElement")] [SerializeField]
        private SettingMenuGUIElement settingMenuGUIElement;

        public override SettingsGUIBehaviour<SettingsManager> SettingBasePrefab => settingMenuGUIElement;
    }
}

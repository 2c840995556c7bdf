/*
 * Concrete settings GUI behaviour with no members of its own, bound to SettingsManager.
 */
namespace CalriNia.ARES.Systems.ApplicationSettings
{
    public class SettingMenuGUIElement : SettingsGUIBehaviour<SettingsManager>
    {
    }
}

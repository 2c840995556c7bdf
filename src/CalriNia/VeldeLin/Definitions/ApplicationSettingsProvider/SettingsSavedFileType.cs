/*
 * Kinds of saved settings files; USER is an alias with the same value as User, which is 1.
 */
namespace CalriNia.VeldeLin.Definitions.ApplicationSettingsProvider
{
    public enum SettingsSavedFileType
    {
        Cached,
        User,
        Default,
        Json,
        PlayerPrefs,
        USER = User,
    }
}

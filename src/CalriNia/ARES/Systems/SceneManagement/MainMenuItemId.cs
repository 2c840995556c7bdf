/*
 * Identifies main menu entries: the first fourteen names take their own values, 0 for None up to
 * 13 for RendererMenu, and every later name is an alias that reuses one of those values.
 */
namespace CalriNia.ARES.Systems.SceneManagement
{
    public enum MainMenuItemId
    {
        None,
        Meeting,
        File,
        Hierarchy,
        Interaction,
        PreferencesOptions,
        PreferencesQuickToolsHandMenu,
        PreferencesLicense,
        PreferencesUsers,
        PreferencesAbout,
        Tools,
        AssemblyExtension,
        Disconnect,
        RendererMenu,
        /// <summary>
        /// Aliases share values with earlier members, so ToString on such a value may give another
        /// name of the group rather than the alias that was written.
        /// </summary>
        AboutMenu = PreferencesAbout,
        AssemblyMenu = AssemblyExtension,
        Training = AssemblyExtension,
        HandMenu = PreferencesQuickToolsHandMenu,
        HierarchyMenu = Hierarchy,
        License = PreferencesLicense,
        LicenseMenu = PreferencesLicense,
        MeetingsMenu = Meeting,
        MultiUserSession = Meeting,
        SHARING = Meeting,
        OptionsMenu = PreferencesOptions,
        UserMenu = PreferencesUsers,
    }
}

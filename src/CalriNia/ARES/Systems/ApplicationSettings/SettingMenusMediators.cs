namespace CalriNia.ARES.Systems.ApplicationSettings
{
    /// <summary>
    /// The menus whose settings a settings window saves, undoes or resets; the name is the key.
    /// </summary>
    public enum SettingMenusMediators
    {
        SettingMenu,
        HandMenu
    }
}

namespace CalriNia.ARES.Systems.AppWorldManager
{
    /// <summary>
    /// Whether the app world's origin indicator is shown (an advanced setting).
    /// </summary>
    public enum AppWorldVisibility
    {
        Hidden,
        Visible
    }
}

namespace CalriNia.ARES.Systems.TorviraIntegration
{
    /// <summary>
    /// Size of the Torvira overlay window.
    /// </summary>
    public enum TorviraOverLayWindowFullscreenMode
    {
        Default,
        HalfFullScreen,
        Fullscreen
    }
}

namespace CalriNia.ARES.Systems.TorviraIntegration
{
    /// <summary>
    /// The tabs of the Torvira overlay window.
    /// </summary>
    public enum TorviraOverlayTabType
    {
        ServerStatus,
        LiveStream,
        LiveXRStream
    }
}

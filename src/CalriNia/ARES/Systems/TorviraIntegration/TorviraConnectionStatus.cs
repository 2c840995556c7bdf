namespace CalriNia.ARES.Systems.TorviraIntegration
{
    /// <summary>
    /// State of the Torvira stream as the overlay shows it. Offline (no stream set up yet) is the
    /// default.
    /// </summary>
    public enum TorviraConnectionStatus
    {
        Offline,
        Disconnected,
        Pending,
        Connected
    }
}

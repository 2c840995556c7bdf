namespace CalriNia.ARES.Systems.IsarIntegration
{
    /// <summary>
    /// State of the Isar stream to the remote client, as IsarPreparationMediator reports it. Offline
    /// (no stream set up yet) is the default.
    /// </summary>
    public enum IsarConnectionStatus
    {
        Offline,
        Disconnected,
        Connected
    }
}

namespace CalriNia.Services.SpectatorHelpers
{
    /// <summary>
    /// Supplies the Spectator View settings: the signalling port from the application settings.
    /// </summary>
    public interface ISpectatorViewSettingsProvider
    {
        /// <summary>
        /// The Spectator port from the settings, or the default port if there is none.
        /// </summary>
        int GetCurrentConnectionPort();
    }
}

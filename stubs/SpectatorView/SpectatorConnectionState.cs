// Stand-in for the spectator signalling server's SpectatorView.SpectatorConnectionState (spectator streaming add-on): whether a spectator is connected.
namespace SpectatorView
{
    public enum SpectatorConnectionState
    {
        Disconnected,
        Connecting,
        Connected
    }
}

// Stand-in for Unity.Netcode.ConnectionEvent (Netcode for GameObjects): kinds of connection events.
namespace Unity.Netcode
{
    public enum ConnectionEvent
    {
        ClientConnected,
        PeerConnected,
        ClientDisconnected,
        PeerDisconnected
    }
}

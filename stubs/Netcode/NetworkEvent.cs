// Stand-in for Unity.Netcode.NetworkEvent (Netcode for GameObjects): kinds of transport events.
namespace Unity.Netcode
{
    public enum NetworkEvent
    {
        Data,
        Connect,
        Disconnect,
        TransportFailure,
        Nothing
    }
}

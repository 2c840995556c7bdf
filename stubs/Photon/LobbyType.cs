// Stand-in for Photon.Realtime.LobbyType (Photon Realtime): kinds of lobbies.
namespace Photon.Realtime
{
    public enum LobbyType : byte
    {
        Default = 0,
        SqlLobby = 2,
        AsyncRandomLobby = 3
    }
}

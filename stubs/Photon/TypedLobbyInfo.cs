// Stand-in for Photon.Realtime.TypedLobbyInfo (Photon Realtime): lobby statistics.
namespace Photon.Realtime
{
    public class TypedLobbyInfo : TypedLobby
    {
        public int PlayerCount;
        public int RoomCount;
    }
}

// Stand-in for Photon.Realtime.RoomOptions (Photon Realtime): settings of a room to create.
using ExitGames.Client.Photon;

namespace Photon.Realtime
{
    /// <summary>
    /// This stub has fewer members than Photon's RoomOptions; DeleteNullProperties, for one, is
    /// absent.
    /// </summary>
    public class RoomOptions
    {
        public bool IsVisible { get; set; } = true;

        public bool IsOpen { get; set; } = true;

        public int MaxPlayers;
        public int PlayerTtl;
        public int EmptyRoomTtl;
        public bool CleanupCacheOnLeave { get; set; } = true;
        public bool BroadcastPropsChangeToAll { get; set; } = true;
        public bool PublishUserId;
        public Hashtable CustomRoomProperties;
        public string[] CustomRoomPropertiesForLobby = new string[0];
    }
}

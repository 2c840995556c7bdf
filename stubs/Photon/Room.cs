// Stand-in for Photon.Realtime.Room (Photon Realtime): the room the local player is in.
using System.Collections.Generic;
using ExitGames.Client.Photon;

namespace Photon.Realtime
{
    public class Room : RoomInfo
    {
        public Room(string roomName, RoomOptions options) : base(roomName, options?.CustomRoomProperties)
        {
            if (options != null)
            {
                IsOpen = options.IsOpen;
                IsVisible = options.IsVisible;
                MaxPlayers = options.MaxPlayers;
            }
        }

        public new string Name
        {
            get => name;
            internal set => name = value;
        }

        public Dictionary<int, Player> Players { get; } = new Dictionary<int, Player>();

        public override int PlayerCount => Players.Count;

        public int MasterClientId { get; internal set; }

        /// <summary>Merges the properties into the room's and reports the change to the in-room callbacks.</summary>
        public virtual bool SetCustomProperties(Hashtable propertiesToSet, Hashtable expectedProperties = null, WebFlags webFlags = null)
        {
            if (propertiesToSet == null || propertiesToSet.Count == 0)
                return false;
            // The change is merged at once, and expectedProperties and webFlags are ignored; in
            // Photon, expectedProperties makes the server apply the change only if those current
            // values still match.
            foreach (var pair in propertiesToSet)
                CustomProperties[pair.Key] = pair.Value;
            global::Photon.Pun.PhotonNetwork.RaiseRoomPropertiesUpdate(propertiesToSet);
            return true;
        }

        public Player GetPlayer(int id) => Players.TryGetValue(id, out var player) ? player : null;
    }
}

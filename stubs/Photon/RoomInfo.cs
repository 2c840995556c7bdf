// Stand-in for Photon.Realtime.RoomInfo (Photon Realtime): a room as listed in a lobby.
using ExitGames.Client.Photon;

namespace Photon.Realtime
{
    public class RoomInfo
    {
        protected internal string name;

        public RoomInfo(string roomName, Hashtable roomProperties)
        {
            name = roomName;
            if (roomProperties != null)
                foreach (var pair in roomProperties)
                    CustomProperties[pair.Key] = pair.Value;
        }

        public string Name => name;

        public bool RemovedFromList;

        public Hashtable CustomProperties { get; } = new Hashtable();

        /// <summary>
        /// Publicly settable in this stub; Photon's RoomInfo exposes PlayerCount, MaxPlayers,
        /// IsOpen and IsVisible read-only.
        /// </summary>
        public virtual int PlayerCount { get; set; }

        public int MaxPlayers { get; set; }

        public bool IsOpen { get; set; } = true;

        public bool IsVisible { get; set; } = true;

        public override string ToString() => $"Room: '{name}' {(IsVisible ? "visible" : "hidden")},{(IsOpen ? "open" : "closed")} {PlayerCount}/{MaxPlayers} players.";
    }
}

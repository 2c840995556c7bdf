// Stand-in for Photon.Realtime.Player (Photon Realtime): a player (actor) in a room.
using ExitGames.Client.Photon;

namespace Photon.Realtime
{
    /// <summary>
    /// Setting NickName here only stores it; Photon also sends the local player's new name to the
    /// room.
    /// </summary>
    public class Player
    {
        public Player(string nickName, int actorNumber, bool isLocal)
        {
            NickName = nickName;
            ActorNumber = actorNumber;
            IsLocal = isLocal;
        }

        public int ActorNumber { get; }

        public bool IsLocal { get; }

        public string NickName { get; set; }

        public string UserId { get; internal set; }

        public bool IsMasterClient => global::Photon.Pun.PhotonNetwork.CurrentRoom != null && global::Photon.Pun.PhotonNetwork.CurrentRoom.MasterClientId == ActorNumber;

        public bool IsInactive { get; internal set; }

        public Hashtable CustomProperties { get; } = new Hashtable();

        public override string ToString() => $"#{ActorNumber:00} '{NickName}'";
    }
}

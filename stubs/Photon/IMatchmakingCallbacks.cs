// Stand-in for Photon.Realtime.IMatchmakingCallbacks (Photon Realtime): callbacks for creating, joining and leaving rooms, called by PhotonNetwork on the main thread.
using System.Collections.Generic;
using ExitGames.Client.Photon;

namespace Photon.Realtime
{
    public interface IMatchmakingCallbacks
    {
        void OnFriendListUpdate(List<FriendInfo> friendList);
        void OnCreatedRoom();
        void OnCreateRoomFailed(short returnCode, string message);
        void OnJoinedRoom();
        void OnJoinRoomFailed(short returnCode, string message);
        void OnJoinRandomFailed(short returnCode, string message);
        void OnLeftRoom();
    }
}

// Stand-in for Photon.Realtime.ILobbyCallbacks (Photon Realtime): callbacks for lobby state and room lists, called by PhotonNetwork on the main thread.
using System.Collections.Generic;
using ExitGames.Client.Photon;

namespace Photon.Realtime
{
    public interface ILobbyCallbacks
    {
        void OnJoinedLobby();
        void OnLeftLobby();
        void OnRoomListUpdate(List<RoomInfo> roomList);
        void OnLobbyStatisticsUpdate(List<TypedLobbyInfo> lobbyStatistics);
    }
}

// Stand-in for Photon.Realtime.IConnectionCallbacks (Photon Realtime): callbacks for connection state, called by PhotonNetwork on the main thread.
using System.Collections.Generic;
using ExitGames.Client.Photon;

namespace Photon.Realtime
{
    public interface IConnectionCallbacks
    {
        void OnConnected();
        void OnConnectedToMaster();
        void OnDisconnected(DisconnectCause cause);
        void OnRegionListReceived(RegionHandler regionHandler);
        void OnCustomAuthenticationResponse(Dictionary<string, object> data);
        void OnCustomAuthenticationFailed(string debugMessage);
    }
}

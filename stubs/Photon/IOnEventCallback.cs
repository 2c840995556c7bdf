// Stand-in for Photon.Realtime.IOnEventCallback (Photon Realtime): callbacks for raised events, called by PhotonNetwork on the main thread.
using System.Collections.Generic;
using ExitGames.Client.Photon;

namespace Photon.Realtime
{
    public interface IOnEventCallback
    {
        void OnEvent(EventData photonEvent);
    }
}

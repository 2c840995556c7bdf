// Stand-in for Photon.Realtime.IErrorInfoCallback (Photon Realtime): callbacks for server error reports, called by PhotonNetwork on the main thread.
using System.Collections.Generic;
using ExitGames.Client.Photon;

namespace Photon.Realtime
{
    public interface IErrorInfoCallback
    {
        void OnErrorInfo(ErrorInfo errorInfo);
    }
}

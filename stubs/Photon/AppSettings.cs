// Stand-in for Photon.Realtime.AppSettings (Photon Realtime): app id, region and server of the Photon connection.
namespace Photon.Realtime
{
    [System.Serializable]
    public class AppSettings
    {
        public string AppIdRealtime;
        public string AppVersion;
        public bool UseNameServer = true;
        public string FixedRegion;
        public string Server;
        public int Port;

        public bool IsMasterServerAddress => !UseNameServer;

        public bool IsDefaultNameServer => UseNameServer && string.IsNullOrEmpty(Server);
    }
}

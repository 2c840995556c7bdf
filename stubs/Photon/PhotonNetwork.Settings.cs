// Stand-in for Photon.Pun.PhotonNetwork (Photon PUN): the PhotonServerSettings asset, loaded from Resources as PUN does.
using UnityEngine;

namespace Photon.Pun
{
    public static partial class PhotonNetwork
    {
        public const string ServerSettingsFileName = "PhotonServerSettings";

        private static ServerSettings _serverSettings;

        public static ServerSettings PhotonServerSettings
        {
            get
            {
                if (_serverSettings == null)
                    _serverSettings = Resources.Load<ServerSettings>(ServerSettingsFileName);
                return _serverSettings;
            }
        }

        public static bool ConnectUsingSettings() => ConnectUsingSettings(PhotonServerSettings?.AppSettings);
    }
}

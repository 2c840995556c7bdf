// Stand-in for Photon.Pun.ServerSettings (Photon PUN): the PhotonServerSettings asset with the AppSettings to connect with.
using Photon.Realtime;
using UnityEngine;

namespace Photon.Pun
{
    public class ServerSettings : ScriptableObject
    {
        public AppSettings AppSettings = new AppSettings();

        public string DevRegion;

        public bool StartInOfflineMode;

        public bool RunInBackground = true;
    }
}

// Stand-in for Photon.Pun.PhotonHandler (Photon PUN): hidden component that dispatches Photon callbacks once per frame on the main thread.
using UnityEngine;

namespace Photon.Pun
{
    public class PhotonHandler : MonoBehaviour
    {
        private static PhotonHandler _instance;

        internal static void EnsureRunning()
        {
            if (_instance != null)
                return;
            var go = new GameObject("PhotonMono");
            go.hideFlags = HideFlags.HideInHierarchy;
            DontDestroyOnLoad(go);
            _instance = go.AddComponent<PhotonHandler>();
        }

        private void Update() => PhotonNetwork.DispatchPendingCallbacks();

        private void OnDestroy()
        {
            if (_instance == this)
                _instance = null;
        }
    }
}

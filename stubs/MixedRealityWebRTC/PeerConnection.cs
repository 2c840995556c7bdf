// Stand-in for MixedReality-WebRTC's Microsoft.MixedReality.WebRTC.Unity.PeerConnection component (WebRTC library): no native WebRTC, so the peer is never created and a connection never starts.
using UnityEngine;
using UnityEngine.Events;

namespace Microsoft.MixedReality.WebRTC.Unity
{
    public class PeerConnection : MonoBehaviour
    {
        public UnityEvent OnInitialized = new UnityEvent();
        public UnityEvent OnShutdown = new UnityEvent();

        /// <summary>The native peer; null because it cannot be created without the native library.</summary>
        public WebRTC.PeerConnection Peer { get; private set; }

        /// <summary>Would create an offer; there is no peer, so it reports false.</summary>
        public bool StartConnection() => Peer != null;
    }
}

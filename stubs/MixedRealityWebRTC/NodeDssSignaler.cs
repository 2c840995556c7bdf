// Stand-in for MixedReality-WebRTC's Microsoft.MixedReality.WebRTC.Unity.NodeDssSignaler (WebRTC library): signalling through a node-dss server; its peer connection never connects here.
using UnityEngine;

namespace Microsoft.MixedReality.WebRTC.Unity
{
    public class NodeDssSignaler : MonoBehaviour
    {
        public string HttpServerAddress = "http://127.0.0.1:3000/";
        public string LocalPeerId;
        public string RemotePeerId;
        public PeerConnection PeerConnection;
    }
}

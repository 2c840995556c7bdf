// Stand-in for MixedReality-WebRTC's Microsoft.MixedReality.WebRTC.PeerConnection (WebRTC library): the native peer connection; no native WebRTC here, so it never connects.
using System;

namespace Microsoft.MixedReality.WebRTC
{
    public class PeerConnection : IDisposable
    {
        public bool IsConnected => false;

        public void Close()
        {
        }

        public void Dispose()
        {
        }
    }
}

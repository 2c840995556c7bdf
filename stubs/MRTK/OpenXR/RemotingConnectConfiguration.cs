// Stand-in for Microsoft.MixedReality.OpenXR.Remoting.RemotingConnectConfiguration: where and how to connect to a Holographic Remoting player.
using System;

namespace Microsoft.MixedReality.OpenXR.Remoting
{
    [Serializable]
    public struct RemotingConnectConfiguration
    {
        public string RemoteHostName;

        public ushort RemotePort;

        public uint MaxBitrateKbps;

        public RemotingVideoCodec VideoCodec;

        public bool EnableAudio;

        public RemotingAudioCaptureMode AudioCaptureMode;
    }
}

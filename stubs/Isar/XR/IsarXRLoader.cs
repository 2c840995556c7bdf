// Stand-in for the Isar SDK's CalriNia.Isar.IsarXRLoader (streaming SDK, XR loader): the XR loader that serves the remote client; no client connects by itself: the host or a test plays one connecting (AcceptRemoteClient).
using System;
using CalriNia.Isar.Native;
using UnityEngine.XR.Management;

namespace CalriNia.Isar
{
    public class IsarXRLoader : XRLoader
    {
        public event Action<IsarConnectionState> ConnectionStateChanged;

        /// <summary>Signalling settings used instead of the project settings when set.</summary>
        public SignalingConfig SignalingConfigOverride { get; set; }

        public IsarConnectionState ConnectionState { get; private set; } = IsarConnectionState.Disconnected;

        /// <summary>Name of the connected client; null while none is connected.</summary>
        public string RemoteName { get; private set; }

        /// <summary>What was negotiated with the connected client; null while none is connected.</summary>
        public IsarConnectionInfo? ConnectionInfo { get; private set; }

        public long Bitrate { get; private set; }

        public void SetBitrate(long bitrate) => Bitrate = bitrate;

        public override T GetLoadedSubsystem<T>() => null;

        /// <summary>A remote client (head-set) connects with the given name and negotiated connection.</summary>
        public void AcceptRemoteClient(string remoteName, IsarConnectionInfo connectionInfo)
        {
            RemoteName = remoteName;
            ConnectionInfo = connectionInfo;
            ConnectionState = IsarConnectionState.Connected;
            ConnectionStateChanged?.Invoke(ConnectionState);
        }
    }
}

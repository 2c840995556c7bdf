// Stand-in for the Isar remote-rendering SDK's CalriNia.Isar.Signaling.Signaling (streaming SDK): base of a custom signalling channel that exchanges SDP and ICE with the streaming engine.
using System;
using System.Collections.Generic;
using CalriNia.Isar.Native;

namespace CalriNia.Isar.Signaling
{
    public abstract class Signaling
    {
        private readonly List<string> _remoteSdps = new List<string>();
        private readonly List<(string Id, int LineIndex, string Candidate)> _remoteCandidates = new List<(string, int, string)>();

        /// <summary>Whether the channel to the remote peer is up.</summary>
        public bool IsSignalingConnected { get; private set; }

        /// <summary>SDP offers/answers the remote side sent, in order.</summary>
        public IReadOnlyList<string> RemoteSdps => _remoteSdps;

        /// <summary>ICE candidates the remote side sent, in order.</summary>
        public IReadOnlyList<(string Id, int LineIndex, string Candidate)> RemoteIceCandidates => _remoteCandidates;

        /// <summary>Raised when the subclass reports the signalling channel up or down.</summary>
        public event Action<bool> SignalingConnectionChanged;

        /// <summary>Starts listening; the engine suggests an address and port.</summary>
        protected abstract void Start(string suggestedIPv4, uint suggestedPort);

        protected abstract void Stop();

        /// <summary>Told when the media connection changes state.</summary>
        protected abstract void ConnectionChanged(IsarConnectionState state);

        /// <summary>Sends the local SDP to the remote peer.</summary>
        protected abstract void SendSdp(string sdp);

        /// <summary>Sends a local ICE candidate to the remote peer.</summary>
        protected abstract void SendIceCandidate(string id, int lineIndex, string candidate);

        protected void SetConnectionState(bool connected)
        {
            IsSignalingConnected = connected;
            SignalingConnectionChanged?.Invoke(connected);
        }

        protected void SetRemoteSdp(string sdp) => _remoteSdps.Add(sdp);

        protected void SetRemoteIceCandidate(string id, int lineIndex, string candidate) => _remoteCandidates.Add((id, lineIndex, candidate));

        /// <summary>Entry points the streaming engine calls.</summary>
        internal void EngineStart(string suggestedIPv4, uint suggestedPort) => Start(suggestedIPv4, suggestedPort);
        internal void EngineStop() => Stop();
        internal void EngineConnectionChanged(IsarConnectionState state) => ConnectionChanged(state);
    }
}

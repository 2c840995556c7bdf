/*
 * Keeps one server-written play flag for the video streamer on the same object and mirrors it onto
 * that streamer on every peer. Any peer calls NetworkPlayStream or NetworkStopStream: the server
 * writes the flag directly, and clients forward the call through a ServerRpc that needs no
 * ownership. The flag's change callback, also run once at spawn with the current value, calls
 * PlayStream or StopStream locally. On the server, once the streamer has an owner, killing that
 * owner despawns this object. Despawn and LoadVideoStreamToUI send StreamPlayState signals keyed
 * by this object's network id.
 */
using System;
using System.Threading;
using _Absorber.Core.Devices.Messages.MessageStructs;
using MessageStructs = _Absorber.Core.Devices.Messages.MessageStructs;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.Network.MapLocatable;
using _Absorber.Infrastructure.Managers.MapLocatables.Locatable;
using _Absorber.Infrastructure.Utility.VideoStream.Abstract;
using Cysharp.Threading.Tasks;
using Doozy.Runtime.Signals;
using Microsoft.Extensions.Logging;
using ILogger = Microsoft.Extensions.Logging.ILogger;
using Unity.Netcode;
using UnityEngine;

namespace _Absorber.Infrastructure.Utility.VideoStream.Impl
{
    [AbsLog("")]
    public class VideoStreamNetworkController : NetworkBehaviour
    {
        private readonly NetworkVariable<bool> _isPlaying = new (false, writePerm: NetworkVariableWritePermission.Server);
        private IVideoStreamer _videoStreamer;

        private static Lazy<ILogger> _loggerLazy = new (() => ZLog.GetLogger<VideoStreamNetworkController>());
        private static ILogger Logger => _loggerLazy.Value;

        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void OnRuntimeInitializeOnLoadMethod()
        {
            if (_loggerLazy.IsValueCreated)
            {
                _loggerLazy = new Lazy<ILogger>(() => ZLog.GetLogger<VideoStreamNetworkController>());
            }
        }

        private void Awake()
        {
            // The streamer is taken from the same GameObject.
            _videoStreamer = GetComponent<IVideoStreamer>();
        }

        public override void OnNetworkSpawn()
        {
            //If we are the server, wait for the initial map locatable to be registered
            if (IsServer)
            {
                ServerOnAwake(destroyCancellationToken).Forget();
            }

            _isPlaying.OnValueChanged += OnPlayingStateChange_Client;
            // Called by hand so a late-joining or freshly spawned peer applies the current value,
            // which OnValueChanged does not report.
            OnPlayingStateChange_Client(_isPlaying.Value, _isPlaying.Value);
            
        }

        private async UniTaskVoid ServerOnAwake(CancellationToken token)
        {
            // Waits until InitVideoStreamer has set Owner on the streamer.
            await UniTask.WaitUntil(() => _videoStreamer.Owner != null,
                cancellationToken: token);
            
            if (token.IsCancellationRequested)
            {
                return;
            }
            
            _videoStreamer.Owner.OnKill += (_) =>
            {
                if (IsSpawned && NetworkObject != null)
                {
                    NetworkObject.Despawn();
                }
            };
            // Runs before the streamer's init is likely complete, in which case it only records a
            // stop request.
            _videoStreamer.StopStream();
        }
        
        public override void OnNetworkDespawn()
        {
            // PlayState false tells StreamPlayState listeners to drop the stream tied to this
            // network id.
            var packet = new VideoStreamSignalData()
            {
                OwnerNetworkId = NetworkObjectId,
                PlayState = false,
            };

            _isPlaying.OnValueChanged = null;
            Signal.Send(StreamId.MapLocatables.StreamPlayState, packet);
        }

        private void OnPlayingStateChange_Client(bool previous, bool isPlaying)
        {
            Logger.Debug(this, $"Got network stream status update: IsPlaying {isPlaying}");
            if (isPlaying)
            {
                _videoStreamer.PlayStream();
            }
            else
            {
                _videoStreamer.StopStream();
            }
        }

        /// <summary>
        /// Both paths end in a server write of _isPlaying. That change then replicates and runs
        /// OnPlayingStateChange_Client on every peer, including the server.
        /// </summary>
        public void NetworkPlayStream()
        {
            if (IsServer)
            {
                NetworkPlay_ServerLogic();
                return;
            }

            NetworkPlay_ServerRpc();
        }

        /// <summary>
        /// RequireOwnership is false, so any client may ask the server to play or stop.
        /// </summary>
        [ServerRpc(RequireOwnership = false)]
        private void NetworkPlay_ServerRpc()
        {
            NetworkPlay_ServerLogic();
        }

        private void NetworkPlay_ServerLogic()
        {
            _isPlaying.Value = true;
        }

        public void NetworkStopStream()
        {
            if (IsServer)
            {
                NetworkStop_ServerLogic();
                return;
            }

            NetworkStop_ServerRpc();
        }

        [ServerRpc(RequireOwnership = false)]
        private void NetworkStop_ServerRpc()
        {
            NetworkStop_ServerLogic();
        }

        private void NetworkStop_ServerLogic()
        {
            _isPlaying.Value = false;
        }

        public void LoadVideoStreamToUI()
        {
            // The display name falls back in order: a non-empty name property, then the blueprint
            // name, then an empty string when there is no owner.
            var blueprintName = "";
            if (_videoStreamer.Owner != null)
            {
                blueprintName = _videoStreamer.Owner.baseBlueprint.BlueprintName;
                if (_videoStreamer.Owner.LocatableProperties.TryGetValueOfProperty(out MapLocatableNameProperty nameProperty)
                     && nameProperty != null && !string.IsNullOrEmpty(nameProperty.Name))
                {
                    blueprintName = nameProperty.Name;
                }
            }

            var packet = new VideoStreamSignalData()
            {
                OwnerName = blueprintName,
                StreamInfo = _videoStreamer.StreamInformation,
                OwnerNetworkId = NetworkObjectId,
                PlayState = true
            };
            
            Signal.Send(StreamId.MapLocatables.StreamPlayState, packet);
            // Also sends true on the ToggleStreamToSignalR stream after the play-state packet.
            Signal.Send(StreamId.MapLocatables.ToggleStreamToSignalR, true);
        }
        
        /// <summary>
        /// Signal payload for StreamPlayState. The despawn packet sets only OwnerNetworkId and
        /// PlayState.
        /// </summary>
        public struct VideoStreamSignalData
        {
            public bool PlayState;
            public string OwnerName;
            public MessageStructs.NetworkVideoStreamInformation StreamInfo;
            public ulong OwnerNetworkId;
        }
    }
}

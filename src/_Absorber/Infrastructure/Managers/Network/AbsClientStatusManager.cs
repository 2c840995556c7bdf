/*
 * Keeps a networked dictionary from client id to user status, plus the local client's own status.
 * Each client builds its status from settings, UI microphone metadata and privileges, then sends
 * it to the server once a second. The server replaces the role and admin flag with its own
 * privilege lookup and stores the entry. Dictionary changes are re-raised through ClientUpdated,
 * and the server drops an entry when that client disconnects. The dictionary is created in Awake
 * and disposed in OnDestroy, while the heartbeat runs from network spawn until despawn cancels it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using _Absorber.Core.Events.AbsorberUI;
using _Absorber.Core.Managers.Privileges;
using _Absorber.Core.Network;
using _Absorber.Core.Singleton;
using _Absorber.Core.User;
using _Absorber.Infrastructure.Managers.ApplicationSettings;
using _Absorber.Infrastructure.Managers.Camera;
using Cysharp.Threading.Tasks;
using Microsoft.MixedReality.WebRTC.Unity;
using Unity.Collections;
using Unity.Netcode;
using UnityEngine;
using UnityEngine.Events;

namespace _Absorber.Infrastructure.Managers.Network
{
    public class AbsClientStatusManager : AbsorberNetworkSingleton<AbsClientStatusManager>
    {
        /// <summary>
        /// Builds a new array from the dictionary's values on each read, so callers get a snapshot
        /// rather than a live view.
        /// </summary>
        public NetworkedUserStatus[] UserStatus => ClientsStatus.Values.ToArray();

        public event Action<NetworkDictionaryEvent<ulong, NetworkedUserStatus>> ClientUpdated;


        /// <summary>
        /// Created in Awake so it exists before network spawn subscribes to it.
        /// </summary>
        public NetworkDictionary<ulong, NetworkedUserStatus> ClientsStatus { get; private set; }
        public NetworkedUserStatus CurrentStatus { get; set; }

        /// <summary>
        /// Palette picked by client id modulo its six entries, so ids six apart share a colour.
        /// </summary>
        private readonly List<UnityEngine.Color32> _userColors = new()
        {
            new UnityEngine.Color32(38, 34, 243, 255),
            new UnityEngine.Color32(176, 19, 243, 255),
            new UnityEngine.Color32(243, 0, 57, 255),
            new UnityEngine.Color32(243, 95, 2, 255),
            new UnityEngine.Color32(51, 243, 12, 255),
            new UnityEngine.Color32(0, 227, 243, 255)
        };

        /// <summary>
        /// Local platform record, first filled when the heartbeat starts and then changed by the
        /// RPCs.
        /// </summary>
        private NetworkedPlatformStatus _platform;
        /// <summary>
        /// A new source is made on each spawn and cancelled on despawn, which ends that spawn's
        /// heartbeat loop.
        /// </summary>
        private CancellationTokenSource _cts;

        public override void Awake()
        {
            base.Awake();

            ClientsStatus = new NetworkDictionary<ulong, NetworkedUserStatus>();
        }

        public override void OnNetworkSpawn()
        {
            base.OnNetworkSpawn();

            CurrentStatus = new NetworkedUserStatus();
            _cts = new CancellationTokenSource();

            if (IsServer)
            {
                // Only the server writes the dictionary, and it clears any entries left from
                // before this spawn.
                ClientsStatus.Clear();
                AbsorberNetworkManager.Instance.onClientDisconnectCallback.AddListener(DeregisterClient);
            }

            // Server and clients both subscribe, so ClientUpdated fires on every peer that holds
            // the dictionary.
            ClientsStatus.OnDictionaryChanged += OnClientChanged;

            // Started without awaiting; the token from this spawn is the only way to stop the
            // loop.
            ClientHeartbeat(_cts.Token).Forget();
        }

        public override void OnNetworkDespawn()
        {
            base.OnNetworkDespawn();

            if (IsServer)
            {
                AbsorberNetworkManager.Instance.onClientDisconnectCallback.RemoveListener(DeregisterClient);
            }

            ClientsStatus.OnDictionaryChanged -= OnClientChanged;

            _cts.Cancel();
        }

        public override void OnDestroy()
        {
            base.OnDestroy();

            ClientsStatus.Dispose();
        }

        [Rpc(SendTo.SpecifiedInParams, RequireOwnership = false)]
        public void UpdateClientStatus_ClientRpc(NetworkedUserStatus status, RpcParams param)
        {
            // The receiving client adopts the given status and forwards it to the server at once.
            // The next heartbeat rebuilds every field except Platform from local data, so only the
            // platform part lasts past that point.
            CurrentStatus = status;
            _platform = status.Platform;
            UpdateClientStatus_ServerRPC(status);
        }

        [ClientRpc(Delivery = RpcDelivery.Reliable)]
        public void SetClientIsRecording_ClientRpc(bool state, ClientRpcParams param)
        {
            // The recording flag is written into CurrentStatus's platform because SendClientStatus
            // copies CurrentStatus.Platform, so the next heartbeat carries the new state to the
            // server.
            var data = CurrentStatus;
            _isRecording = state;
            var platform = data.Platform;
            platform.IsRecording = state;
            data.Platform = platform;
            _platform.IsRecording = state;
            CurrentStatus = data;
        }

        private bool _isRecording;

        private async UniTaskVoid ClientHeartbeat(CancellationToken token)
        {
            var ip = ApplicationSettingsManager.Instance.Settings.PlayerSettings.HololensIpAddress;

            // When the setting is empty, or on a server that is not also a client, the local
            // client id in text stands in for the address. For example, client 3 gets "3".
            if (string.IsNullOrEmpty(ip) || (IsServer && !IsClient))
            {
                ip = NetworkManager.Singleton.LocalClientId.ToString();
            }

            var name = ApplicationSettingsManager.Instance.Settings.PlayerSettings.PlayerName;
            var isMuted = true;

            if (AbsorberUIEventHandler.Instance.TryGetMetadata(EventUIType.MicrophoneEnable,
                    out var metadata))
            {
                if (metadata.Data is bool microphoneEnabled)
                {
                    isMuted = !microphoneEnabled;
                }
            }

            // An empty name or the plain "User" becomes "User <id>", such as "User 2". It is
            // announced to the UI and saved to settings so PlayerUserName reads it below.
            if (string.IsNullOrEmpty(name) || name == "User")
            {
                name = "User " + NetworkManager.Singleton.LocalClientId;
                AbsorberUIEventHandler.Instance.InvokeEvent(EventUIType.Username, new AbsorberUIEventData()
                {
                    Type = EventUIType.Username,
                    IsNetworkEvent = false,
                    Data = name
                });

                ApplicationSettingsManager.Instance.Settings.PlayerSettings.PlayerName = name;
            }

            _platform = new NetworkedPlatformStatus()
            {
                BatteryPercentage = 100,
                IP = ip,
                Type = 0,
                IsCharging = false,
                IsRecording = false,
                RssiPercentage = 1
            };

            // Privilege search
            var localClientId = NetworkManager.LocalClientId;
            // If no privileges are found, currentRole keeps its default value and is sent as the role.
            AbsorberNetworkManager.Instance.Privileges.TryGetPrivileges(localClientId, out var currentRole);
            var isAdmin = AbsorberNetworkManager.Instance.Privileges.IsAdmin(localClientId);

            CurrentStatus = new NetworkedUserStatus()
            {
                Platform = _platform,
                UserId = ApplicationSettingsManager.Instance.UserId,
                UserName = PlayerUserName(),
                IsMuted = isMuted,
                IsAdmin = isAdmin,
                Color = GetColorById(localClientId),
                Role = currentRole,
            };

            // A server-only instance still builds CurrentStatus but never sends heartbeats.
            if (!IsClient)
                return;

            while (!token.IsCancellationRequested)
            {
                SendClientStatus();

                // Wait before sending the next update
                await UniTask.Delay(1000, cancellationToken: token);
            }
        }

        /// <summary>
        /// The settings' player name, cut to the 32-byte fixed string rather than failing the status.
        /// </summary>
        private static FixedString32Bytes PlayerUserName()
        {
            var userName = new FixedString32Bytes();
            userName.CopyFromTruncated(ApplicationSettingsManager.Instance.Settings.PlayerSettings.PlayerName);
            return userName;
        }

        private void DeregisterClient(ulong clientId)
        {
            // The server's own entry is kept when the server id appears in the disconnect
            // callback.
            if (clientId == NetworkManager.ServerClientId)
            {
                return;
            }

            ClientsStatus.Remove(clientId);
        }

        private void OnClientChanged(NetworkDictionaryEvent<ulong, NetworkedUserStatus> changeevent)
        {
            ClientUpdated?.Invoke(changeevent);
        }

        private void SendClientStatus()
        {
            // Re-read on every beat. Here only an empty setting falls back to the client id.
            var ip = ApplicationSettingsManager.Instance.Settings.PlayerSettings.HololensIpAddress;

            if (string.IsNullOrEmpty(ip))
            {
                ip = NetworkManager.Singleton.LocalClientId.ToString();
            }

            //Updates the ip
            _platform.IP = ip;

            //Audio
            var isMuted = true;

            if (AbsorberUIEventHandler.Instance.TryGetMetadata(EventUIType.MicrophoneEnable,
                    out var metadata))
            {
                if (metadata.Data is bool microphoneEnabled)
                {
                    isMuted = !microphoneEnabled;
                }
            }

            var localClientId = NetworkManager.LocalClientId;
            AbsorberNetworkManager.Instance.Privileges.TryGetPrivileges(localClientId, out var currentRole);
            var isAdmin = AbsorberNetworkManager.Instance.Privileges.IsAdmin(localClientId);

            // Platform comes from CurrentStatus, so recording and platform changes made by the
            // RPCs are kept. All other fields are rebuilt from current settings, UI state and
            // privileges.
            var data = new NetworkedUserStatus()
            {
                Platform = CurrentStatus.Platform,
                UserId = ApplicationSettingsManager.Instance.UserId,
                UserName = PlayerUserName(),
                IsMuted = isMuted,
                Role = currentRole,
                Color = GetColorById(localClientId),
                IsAdmin = isAdmin,
            };

            CurrentStatus = data;
            UpdateClientStatus_ServerRPC(data);
        }

        [Rpc(SendTo.Server, RequireOwnership = false)]
        private void UpdateClientStatus_ServerRPC(NetworkedUserStatus status, RpcParams p = default)
        {
            // The key is the sending client's id as reported by the transport, not any id carried
            // in the status.
            var clientId = p.Receive.SenderClientId;

            // The server's own privilege lookup replaces whatever role and admin flag the client
            // sent.
            AbsorberNetworkManager.Instance.Privileges.TryGetPrivileges(clientId, out var role);
            status.Role = role;
            status.IsAdmin = AbsorberNetworkManager.Instance.Privileges.IsAdmin(clientId);

            // A new client is added. A known one is only overwritten when the status differs, so
            // an unchanged status arriving every second leaves the stored entry unwritten.
            if (!ClientsStatus.ContainsKey(clientId))
            {
                ClientsStatus.Add(clientId, status);
            }
            else
            {
                var oldStatus = ClientsStatus[clientId];

                if (!oldStatus.Equals(status))
                {
                    ClientsStatus[clientId] = status;
                }
            }
        }

        private UnityEngine.Color GetColorById(ulong id)
        {
            // The id is cast to int before the modulo. For example, id 7 gives 7 % 6 = 1, the
            // second colour, and the Color32 is converted to Color on return.
            return _userColors[(int) id % _userColors.Count];
        }
    }
}

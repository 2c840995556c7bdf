/*
 * Tracks whether this peer runs as client or host/server, and on the server keeps a two-way map
 * between application user ids and Netcode client ids. On spawn, the server publishes its
 * shareable settings through a network variable and hooks an autosave into shutdown. Host and
 * client peers copy those settings locally and register their user id with the server by RPC.
 * Start waits until a role is known, raises NetworkConnectionCompleted, then handles connection
 * events: it parents player objects under the scene's alignment container, assigns default
 * privileges, and clears ownership, lookups and privileges on disconnect.
 */
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.Extensions.Scene;
using _Absorber.Core.Managers.Privileges;
using _Absorber.Core.Managers.Scene;
using _Absorber.Core.Network;
using _Absorber.Core.Singleton;
using _Absorber.Infrastructure.Managers.Absorber;
using _Absorber.Infrastructure.Managers.ApplicationSettings;
using _Absorber.Infrastructure.Managers.SaveAndLoad;
using _Absorber.Settings.Network;
using _Absorber.Settings.Templates;
using Cysharp.Threading.Tasks;
using Microsoft.Extensions.Logging;
using ILogger = Microsoft.Extensions.Logging.ILogger;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Unity.Netcode;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using ZLogger;
using Application = UnityEngine.Device.Application;
using Debug = UnityEngine.Debug;
using Random = UnityEngine.Random;

namespace _Absorber.Infrastructure.Managers.Network {
    [AbsLog]
    public class AbsorberNetworkManager : AbsorberNetworkSingleton<AbsorberNetworkManager> {
        #region Network Status
        /// <summary>
        /// Because the ConnectionStatus getter re-queries NetworkManager while the status is
        /// NotInit, this yield resumes as soon as the peer is a connected client, host or server.
        /// </summary>
        public sealed class WaitForConnection : CustomYieldInstruction {
            public override bool keepWaiting =>
                AbsorberNetworkSingleton<AbsorberNetworkManager>.Instance.ConnectionStatus
                    == ConnectionType.NotInit;
        }

        public delegate void NetworkConnectionEventHandler(object sender, NetworkConnectionEventArgs e);

        public class NetworkConnectionEventArgs : EventArgs {
            public ConnectionType ConnectionType;
        }

        private ConnectionType _connectionStatus;

        /// <summary>
        /// NetworkManager is only queried while the cached value is NotInit; once Host or Client is
        /// stored it stays until OnDisconnect resets it, so later role changes are not seen here.
        /// </summary>
        public ConnectionType ConnectionStatus {
            get {
                if (_connectionStatus == ConnectionType.NotInit) {
                    UpdateConnectionType();
                }
                return _connectionStatus;
            }
        }

        /// <summary>
        /// These read the cached field rather than the property, so they return false until
        /// something has read ConnectionStatus.
        /// </summary>
        public bool IsRunningClient => _connectionStatus == ConnectionType.Client;
        public bool IsServerHost => _connectionStatus == ConnectionType.Host;


        public static event NetworkConnectionEventHandler NetworkConnectionCompleted;

        public enum ConnectionType {
            NotInit = 0,
            Host,
            Client,
        }
        #endregion

        #region Network User Tracking
        /// <summary>
        /// The server gives this value to each client it sees connect; the default is the
        /// complement of RoleFlag.None.
        /// </summary>
        [SerializeField]
        RoleFlag defaultRole = ~RoleFlag.None;

        [SerializeField]
        private NetworkPrivilegesBridge privilegesBridge;
        [NonSerialized, HideInInspector]
        public UnityEvent<ulong> onClientDisconnectCallback = new();

        /// <summary>
        /// Only the server writes this, in OnNetworkSpawn; other peers read it in
        /// SyncSharableSettings.
        /// </summary>
        readonly NetworkVariable<ShareablePropertiesNetworkSerialized> _sharedSettings = new();


        /// <summary>
        /// The two dictionaries are inverses of each other and are changed together by
        /// RegisterUser_ServerRPC and DeregisterUser.
        /// </summary>
        private Dictionary<uint, ulong> _clientToNetIdLookup = new();
        private Dictionary<ulong, uint> _netIdToClientLookup = new();

        private static Lazy<ILogger> _loggerLazy = new(ZLog.GetLogger<AbsorberNetworkManager>);
        private static ILogger Logger => _loggerLazy.Value;

        /// <summary>
        /// Recreating the Lazy on play-mode entry stops a logger from an earlier play session being
        /// reused when static state survives between sessions.
        /// </summary>
        [UnityEngine.RuntimeInitializeOnLoadMethod(UnityEngine.RuntimeInitializeLoadType.SubsystemRegistration)]
        static void OnRuntimeInitializeOnLoadMethod() {
            if (_loggerLazy.IsValueCreated) {
                _loggerLazy = new(ZLog.GetLogger<AbsorberNetworkManager>);
            }
        }

        public NetworkPrivilegesBridge Privileges => privilegesBridge;
        #endregion

        #region  OnNetworkSpawn() and OnNetworkDespawn()
        public override void OnNetworkSpawn()
        {
            base.OnNetworkSpawn();
       
       ulong myNetworkId = NetworkManager.Singleton.LocalClientId;
            if (IsServer)
            {
                
                NetworkManager.Singleton.OnPreShutdown += OnPreshutdown;
                onClientDisconnectCallback.AddListener(DeregisterUser);
                _sharedSettings.Value = (ShareablePropertiesNetworkSerialized) ApplicationSettingsManager.Instance.Settings.ShareableSettings;
            }

            // A server without a local client has no user of its own, so it neither copies
            // settings nor registers itself.
            if (IsServer && !IsHost)
            {
                return;
            }

            if (IsHost &&
                myNetworkId != NetworkManager.ServerClientId)
            {
                return;
            }

            // Settings are copied before registering; the RPC sends this peer's Netcode id
            // together with the application's UserId.
            SyncSharableSettings();
            uint myId = ApplicationSettingsManager.Instance.UserId;

            RegisterUser_ServerRPC(myNetworkId, myId);
        }

        public override void OnNetworkDespawn()
        {
            if (IsServer)
                NetworkManager.Singleton.OnPreShutdown -= OnPreshutdown;

            base.OnNetworkDespawn();
            // Removes the handler that Start subscribed after the connection was established.
            NetworkManager.Singleton.OnConnectionEvent -= OnConnectionEvent;
        }
        #endregion

        private IEnumerator Start() {
            yield return new WaitForConnection();

            // The event is raised before the NetworkManager null check, so listeners hear of the
            // connection even if this object then destroys itself.
            NetworkConnectionCompleted?.Invoke(this,
                new NetworkConnectionEventArgs() { ConnectionType = _connectionStatus });

            if (NetworkManager.Singleton == null) {
                Destroy(gameObject);
                yield break;
            }

            NetworkManager.Singleton.OnConnectionEvent += OnConnectionEvent;

            //Set permission for host
            if (IsHost) {
                // The host was already connected before this handler was subscribed, so its own
                // player is parented here instead of through OnConnectionEvent.
                InitPlayerSpawn(NetworkManager.ServerClientId).Forget();
            }
        }



        public bool ClientIdToNetId(uint client, out ulong id)
        {
            return _clientToNetIdLookup.TryGetValue(client, out id);
        }
        
        public bool NetIdToClientId(ulong netId, out uint clientId)
        {
            return _netIdToClientLookup.TryGetValue(netId, out clientId);
        }

        /// <summary>
        /// This is a linear scan over the forward map; since its keys are unique, the list holds at
        /// most one id.
        /// </summary>
        public bool DeviceIdToNetId(uint deviceId, out IList<ulong> ids) {
            ids = _clientToNetIdLookup.Where(client => client.Key == deviceId).Select(client => client.Value)
                .ToList();

            return ids.Count > 0;
        }

        public static void DisconnectClient(ulong clientId, string reason = "No Reason Given") {
            Logger.ZLogDebug($"Static Disconnect called for {clientId} for reason: {reason}");
            NetworkManager.Singleton.DisconnectClient(clientId, reason);
        }

        [Rpc(SendTo.Server)]
        public void RequestObjectDespawn_ServerRpc(NetworkObjectReference nw, RpcParams rpcParams = default) {
            // Only a sender who may edit (not a spectator) has the object despawned.
            if (nw.TryGet(out var networkObject) && privilegesBridge.HasPrivilege(rpcParams.Receive.SenderClientId, RoleFlag.EditMode))
                networkObject.Despawn();
        }

        #region User Registration
        /// <summary>
        /// Shuts down the current network manager, triggering all the relevant serialization and cleanup events.
        /// </summary>
        public void StopNetworking() {
            if (NetworkManager.Singleton == null)
                return;

            // Shutdown runs first, which fires OnPreShutdown and so the autosave on a server;
            // local ownership cleanup and the status reset follow.
            NetworkManager.Singleton.Shutdown();
            OnDisconnect(NetworkManager.Singleton.LocalClientId);
        }

        private void OnPreshutdown() {
            SceneSaveAndLoadManager.Instance.AutoSaveOnQuit();
        }

        #endregion
        #region  User tracking service

        /// <summary>
        /// Executes on the server. A later registration with the same user id overwrites the
        /// forward entry; for example, user 7 registering from client 3 after client 2 changes 7→2
        /// into 7→3.
        /// </summary>
        [Rpc(SendTo.Server)]
        void RegisterUser_ServerRPC(ulong netID, uint guid)
        {
            _clientToNetIdLookup[guid] = netID;
            _netIdToClientLookup[netID] = guid;
        }

        void DeregisterUser(ulong netID)
        {
            // An entry is only removed when the forward map still points at this net id.
            // Privileges are removed either way.
            if (_clientToNetIdLookup.ContainsValue(netID))
            {
                var guid = _netIdToClientLookup[netID];
                _netIdToClientLookup.Remove(netID);
                _clientToNetIdLookup.Remove(guid);
            }

            privilegesBridge.RemoveUser(netID);
        }
        #endregion

        #region Network Events
        /// <summary>
        /// Runs on every peer; the ClientConnected work is limited to the server.
        /// </summary>
        private void OnConnectionEvent(NetworkManager manager, ConnectionEventData data) {
            ulong client = data.ClientId;
            bool isLocalClient = client == manager.LocalClientId;

            Logger.Trace(this, $"Got OnConnectionEvent of type {data.EventType} for user {data.ClientId}");

            switch (data.EventType) {
                case ConnectionEvent.ClientConnected:
                    if (IsServer) {
                        Logger.Information(this, $"Client {client} connected");
                        InitPlayerSpawn(client).Forget();
                        privilegesBridge.SetUserPrivileges(client, defaultRole);
                    }
                    break;
                case ConnectionEvent.ClientDisconnected:
                    // For the local client this returns early, so the deregistration callback is
                    // not invoked for itself.
                    if (isLocalClient) {
                        Logger.Information(this,
                            "Local client was disconnected! Reason: " + manager.DisconnectReason);
                        OnDisconnect(client);
                        return;
                    }

                    Logger.Information(this, $"Client {client} disconnected!");
                    OnDisconnect(client);

                    // Listeners are only added on the server in OnNetworkSpawn, so in practice
                    // this deregisters users only there.
                    onClientDisconnectCallback?.Invoke(client);
                    break;
                case ConnectionEvent.PeerConnected:
                case ConnectionEvent.PeerDisconnected:
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// The scene must finish loading and the player object must be spawned. One extra frame
        /// passes before reparenting. A failed parent is logged and not retried.
        /// </summary>
        async UniTaskVoid InitPlayerSpawn(ulong clientId) {
            await UniTask.WaitUntil(() => SceneState.IsSceneLoaded);

            if (IsServer) {
                var playerObject = NetworkManager.Singleton.ConnectedClients[clientId].PlayerObject;
                await UniTask.WaitUntil(() => playerObject.IsSpawned);
                await UniTask.NextFrame();
                if (!playerObject.TrySetParent(MonoBehaviourSingleton<AbsorberSceneManager>.Instance.AlignmentContainer)) {
                    Logger.Critical(this, $"Failed to place client {clientId} in scene! They will be desynced!");
                }
            }
        }


        void UpdateConnectionType() {
            // A dedicated server and a host both map to Host; a peer that is neither connected nor
            // a server stays NotInit, so WaitForConnection keeps waiting.
            if (NetworkManager.Singleton.IsConnectedClient && !IsServer) {
                _connectionStatus = ConnectionType.Client;
            }
            else if (NetworkManager.Singleton.IsHost || NetworkManager.Singleton.IsServer) {
                _connectionStatus = ConnectionType.Host;
            }
            else {
                _connectionStatus = ConnectionType.NotInit;
            }
        }

        void OnDisconnect(ulong client) {
            Logger.Debug(this, $"Resetting ownership of {client} as they have disconnected");
            // Ownership is cleared for any client. After that, only a non-server peer, or a server
            // handling its own id, goes on to cleanup. For example, a server seeing client 5 leave
            // clears 5's ownership and returns.
            OwnershipStateSingleton.Instance.RemoveAllOwnership(client);
            if (IsServer && client != NetworkManager.ServerClientId){ return; }

            Logger.Debug(this, "Performing cleanup on disconnect");
            SceneNetworkExtensions.DisconnectCleanup();

            // Resetting to NotInit makes the next ConnectionStatus read query NetworkManager
            // again.
            _connectionStatus = ConnectionType.NotInit;
        }

        private void SyncSharableSettings() {
            
            
            Logger.Information(this, "Syncing Shareable data");

            // The assignment sits inside the condition: the network value is cast and stored in
            // the local settings, and the stored result is tested for null, in which case the
            // application quits.
            if ((MonoBehaviourSingleton<ApplicationSettingsManager>.Instance.Settings
                    .ShareableSettings = (ShareableSettings)_sharedSettings.Value) == null) {
                Logger.Critical(this, "Failed to sync shareable settings, shutting down");
                Application.Quit(8);
                return;
            }
            
            // Data paths are reloaded only after the shared settings have replaced the local ones.
            ApplicationSettingsManager.Instance.LoadDataPaths();
        }
        #endregion
    }
}

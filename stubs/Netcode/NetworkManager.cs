// Stand-in for Unity.Netcode.NetworkManager (Netcode for GameObjects): runs a session inside this one process.
// A host is server and client at once (client id 0); a server has no local client; a client finds no server
// in this process, so its connection attempt fails and is reported as a disconnect of the local client.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Unity.Netcode
{
    [AddComponentMenu("Netcode/Network Manager", -100)]
    public partial class NetworkManager : MonoBehaviour
    {
        public const ulong ServerClientId = 0;

        public static NetworkManager Singleton { get; private set; }

        public static event Action OnSingletonReady;

        public NetworkConfig NetworkConfig = new NetworkConfig();

        public LogLevel LogLevel = LogLevel.Normal;

        public bool RunInBackground = true;

        public event Action<ulong> OnClientConnectedCallback;

        public event Action<ulong> OnClientDisconnectCallback;

        public event Action<NetworkManager, ConnectionEventData> OnConnectionEvent;

        public event Action OnServerStarted;

        public event Action OnClientStarted;

        public event Action<bool> OnServerStopped;

        public event Action<bool> OnClientStopped;

        public event Action OnTransportFailure;

        public event Action OnPreShutdown;

        public Action<ConnectionApprovalRequest, ConnectionApprovalResponse> ConnectionApprovalCallback;

        private readonly Dictionary<ulong, NetworkClient> m_ConnectedClients = new Dictionary<ulong, NetworkClient>();
        private readonly Queue<Action> m_Pending = new Queue<Action>();
        private ConnectionApprovalResponse m_PendingHostApproval;
        private double m_StartTime;

        public bool IsServer { get; private set; }

        public bool IsClient { get; private set; }

        public bool IsHost => IsServer && IsClient;

        public bool IsListening { get; private set; }

        public bool IsConnectedClient { get; private set; }

        public bool IsApproved { get; private set; }

        public bool ShutdownInProgress { get; private set; }

        public bool IsDistributedAuthority => false;

        public ulong LocalClientId { get; private set; }

        public string DisconnectReason { get; private set; } = string.Empty;

        public CustomMessagingManager CustomMessagingManager { get; private set; }

        public NetworkSceneManager SceneManager { get; private set; }

        public NetworkSpawnManager SpawnManager { get; private set; }

        public NetworkTickSystem NetworkTickSystem { get; private set; }

        public NetworkTime LocalTime => NetworkTickSystem?.LocalTime ?? default;

        public NetworkTime ServerTime => NetworkTickSystem?.ServerTime ?? default;

        public NetworkClient LocalClient => m_ConnectedClients.TryGetValue(LocalClientId, out var client) ? client : null;

        public IReadOnlyDictionary<ulong, NetworkClient> ConnectedClients => m_ConnectedClients;

        public IReadOnlyList<NetworkClient> ConnectedClientsList => m_ConnectedClients.Values.ToList();

        public IReadOnlyList<ulong> ConnectedClientsIds => m_ConnectedClients.Keys.ToList();

        public IReadOnlyList<NetworkPrefab> NetworkPrefabsLists => NetworkConfig.Prefabs.Prefabs;

        private void Awake()
        {
            SetSingleton();
        }

        private void OnEnable()
        {
            SetSingleton();
        }

        public void SetSingleton()
        {
            if (Singleton == this)
                return;
            Singleton = this;
            OnSingletonReady?.Invoke();
        }

        private void OnDestroy()
        {
            if (IsListening)
                ShutdownInternal();
            if (Singleton == this)
                Singleton = null;
        }

        private void OnApplicationQuit()
        {
            if (IsListening)
                ShutdownInternal();
        }

        private void Initialize(bool server)
        {
            DisconnectReason = string.Empty;
            m_ConnectedClients.Clear();
            m_Pending.Clear();
            CustomMessagingManager = new CustomMessagingManager(this);
            SceneManager = new NetworkSceneManager(this);
            SpawnManager = new NetworkSpawnManager(this);
            m_StartTime = Time.unscaledTimeAsDouble;
            NetworkTickSystem = new NetworkTickSystem(NetworkConfig.TickRate, 0, 0);
            NetworkConfig.NetworkTransport?.Initialize(this);
        }

        public bool StartServer()
        {
            if (!CanStart())
                return false;
            Initialize(true);
            if (NetworkConfig.NetworkTransport != null && !NetworkConfig.NetworkTransport.StartServer())
            {
                ShutdownInternal();
                return false;
            }
            IsServer = true;
            IsListening = true;
            LocalClientId = ServerClientId;
            SpawnManager.SpawnSceneObjects();
            OnServerStarted?.Invoke();
            return true;
        }

        public bool StartHost()
        {
            if (!CanStart())
                return false;
            Initialize(true);
            if (NetworkConfig.NetworkTransport != null && !NetworkConfig.NetworkTransport.StartServer())
            {
                ShutdownInternal();
                return false;
            }
            IsServer = true;
            IsClient = true;
            IsListening = true;
            LocalClientId = ServerClientId;
            OnServerStarted?.Invoke();
            OnClientStarted?.Invoke();

            var response = new ConnectionApprovalResponse { Approved = true, CreatePlayerObject = NetworkConfig.PlayerPrefab != null };
            if (ConnectionApprovalCallback != null)
                ConnectionApprovalCallback(new ConnectionApprovalRequest { ClientNetworkId = ServerClientId, Payload = NetworkConfig.ConnectionData ?? new byte[0] }, response);
            if (response.Pending)
                m_PendingHostApproval = response;
            else
                FinishHostApproval(response);
            return true;
        }

        /// <summary>The local client's connection was approved or refused (a pending answer is looked at every frame).</summary>
        private void FinishHostApproval(ConnectionApprovalResponse response)
        {
            m_PendingHostApproval = null;
            if (!response.Approved)
            {
                DisconnectReason = response.Reason ?? string.Empty;
                IsClient = false;
                return;
            }
            var client = new NetworkClient { ClientId = ServerClientId, NetworkManager = this, IsConnected = true, IsApproved = true };
            m_ConnectedClients[ServerClientId] = client;
            IsApproved = true;
            IsConnectedClient = true;
            SpawnManager.SpawnSceneObjects();
            if (response.CreatePlayerObject)
                SpawnManager.SpawnPlayerObject(ServerClientId, response.PlayerPrefabHash, response.Position, response.Rotation);
            OnClientConnectedCallback?.Invoke(ServerClientId);
            OnConnectionEvent?.Invoke(this, new ConnectionEventData { EventType = ConnectionEvent.ClientConnected, ClientId = ServerClientId });
            SceneManager.RaiseSynchronizeComplete(ServerClientId);
        }

        /// <summary>
        /// Starts a client. No server runs in this process, so on the next frame the connection
        /// attempt fails: the local client is reported disconnected and the client shuts down.
        /// </summary>
        public bool StartClient()
        {
            if (!CanStart())
                return false;
            Initialize(false);
            if (NetworkConfig.NetworkTransport != null && !NetworkConfig.NetworkTransport.StartClient())
            {
                ShutdownInternal();
                return false;
            }
            IsClient = true;
            IsListening = true;
            LocalClientId = ServerClientId;
            OnClientStarted?.Invoke();
            m_Pending.Enqueue(() =>
            {
                if (!IsClient || IsServer)
                    return;
                var address = NetworkConfig.NetworkTransport is Transports.UTP.UnityTransport utp ? utp.ConnectionData.ServerEndPoint : "the server";
                DisconnectReason = $"Failed to connect to {address}: no server is reachable.";
                NetworkConfig.NetworkTransport?.RaiseTransportEvent(NetworkEvent.Disconnect, ServerClientId, default, Time.realtimeSinceStartup);
                OnClientDisconnectCallback?.Invoke(LocalClientId);
                OnConnectionEvent?.Invoke(this, new ConnectionEventData { EventType = ConnectionEvent.ClientDisconnected, ClientId = LocalClientId });
                ShutdownInternal();
            });
            return true;
        }

        private bool CanStart()
        {
            if (IsListening || ShutdownInProgress)
            {
                Debug.LogWarning("[Netcode] Cannot start: the NetworkManager is already running.");
                return false;
            }
            return true;
        }

        public void Shutdown(bool discardMessageQueue = false)
        {
            if (!IsListening && !IsServer && !IsClient)
                return;
            ShutdownInternal();
        }

        private void ShutdownInternal()
        {
            if (ShutdownInProgress)
                return;
            ShutdownInProgress = true;
            var wasServer = IsServer;
            var wasClient = IsClient;
            var wasHost = IsHost;
            try
            {
                OnPreShutdown?.Invoke();
                SpawnManager?.DespawnAll();
                NetworkConfig.NetworkTransport?.Shutdown();
                m_ConnectedClients.Clear();
                m_Pending.Clear();
                m_PendingHostApproval = null;
                IsServer = false;
                IsClient = false;
                IsListening = false;
                IsConnectedClient = false;
                IsApproved = false;
                if (wasServer)
                    OnServerStopped?.Invoke(wasHost);
                if (wasClient)
                    OnClientStopped?.Invoke(wasHost);
            }
            finally
            {
                ShutdownInProgress = false;
            }
        }

        public void DisconnectClient(ulong clientId) => DisconnectClient(clientId, string.Empty);

        public void DisconnectClient(ulong clientId, string reason)
        {
            if (!IsServer)
                throw new NotServerException("Only server can disconnect remote clients. Please use `Shutdown()` instead.");
            if (clientId == ServerClientId)
                throw new NotServerException("Cannot disconnect the host client itself. Please use `Shutdown()` instead.");
            if (!m_ConnectedClients.Remove(clientId))
                return;
            SpawnManager.DespawnOwnedBy(clientId);
            OnClientDisconnectCallback?.Invoke(clientId);
            OnConnectionEvent?.Invoke(this, new ConnectionEventData { EventType = ConnectionEvent.ClientDisconnected, ClientId = clientId });
        }

        internal void Enqueue(Action action) => m_Pending.Enqueue(action);

        private void Update()
        {
            if (!IsListening)
                return;
            if (m_PendingHostApproval != null && !m_PendingHostApproval.Pending)
                FinishHostApproval(m_PendingHostApproval);
            var count = m_Pending.Count;
            for (var i = 0; i < count && m_Pending.Count > 0; i++)
            {
                var action = m_Pending.Dequeue();
                try
                {
                    action();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
            if (NetworkTickSystem != null)
            {
                var now = Time.unscaledTimeAsDouble - m_StartTime;
                NetworkTickSystem.UpdateTick(now, now);
            }
        }
    }
}

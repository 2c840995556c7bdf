// Stand-in for Unity.Netcode.NetworkManager (Netcode for GameObjects): runs a session. A host is server and client at once
// (client id 0); a server has no local client; clients in other processes join over the NetworkTransport (connection
// request with the approval callback, synchronization of scenes and spawned objects, then messages both ways:
// NetworkManager.Messaging.cs). Without a transport, or with no remote client, everything stays in this process.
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

        /// <summary>
        /// This stub always gives false; in Netcode for GameObjects it is true when the session
        /// runs with the distributed authority topology.
        /// </summary>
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

        /// <summary>
        /// On every peer this stub hands out the whole table of connected clients, and
        /// ConnectedClientsList and ConnectedClientsIds below do the same; in Netcode for
        /// GameObjects a client that reads any of these three gets a NotServerException, since only
        /// the server may read them.
        /// </summary>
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
            ResetMessaging();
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
        /// Starts a client: the transport connects to the server and the client asks to join with NetworkConfig.ConnectionData.
        /// Once approved it takes the server's scenes and spawned objects and counts as connected; a refusal, a server that
        /// cannot be reached or one that goes away is reported as a disconnect of the local client, which then shuts down.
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
            if (NetworkConfig.NetworkTransport == null)
                m_Pending.Enqueue(() => OnLocalClientDisconnected());
            return true;
        }

        /// <summary>The connection to the server is gone (or never came up): reported as the local client's disconnect.</summary>
        private void OnLocalClientDisconnected()
        {
            if (!IsClient || IsServer)
                return;
            if (!m_ConnectedToServer && string.IsNullOrEmpty(DisconnectReason))
            {
                var address = NetworkConfig.NetworkTransport is Transports.UTP.UnityTransport utp ? utp.ConnectionData.ServerEndPoint : "the server";
                DisconnectReason = $"Failed to connect to {address}: no server is reachable.";
            }
            OnClientDisconnectCallback?.Invoke(LocalClientId);
            OnConnectionEvent?.Invoke(this, new ConnectionEventData { EventType = ConnectionEvent.ClientDisconnected, ClientId = LocalClientId });
            ShutdownInternal();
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

        /// <summary>
        /// The discardMessageQueue argument is ignored here, and the session ends at once in
        /// ShutdownInternal. In Netcode for GameObjects, false first handles the incoming queue and
        /// sends the outgoing one before the shutdown is processed, and true shuts down at once and
        /// drops them.
        /// </summary>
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
                try
                {
                    OnPreShutdown?.Invoke();
                }
                catch (Exception e)
                {
                    // A failing pre-shutdown handler is reported; the session still shuts down (and the transport closes).
                    Debug.LogException(e);
                }
                SpawnManager?.DespawnAll();
                NetworkConfig.NetworkTransport?.Shutdown();
                m_ConnectedClients.Clear();
                m_Pending.Clear();
                ResetMessaging();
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
            if (!m_ConnectedClients.ContainsKey(clientId))
                return;
            SendDisconnectReason(clientId, reason);
            NetworkConfig.NetworkTransport?.DisconnectRemoteClient(clientId);
            OnRemoteClientDisconnected(clientId);
        }

        /// <summary>A remote client left or was disconnected: its objects go, and the server and the other clients hear of it.</summary>
        private void OnRemoteClientDisconnected(ulong clientId)
        {
            m_Observers.Remove(clientId);
            m_PendingApprovals.RemoveAll(p => p.clientId == clientId);
            if (!m_ConnectedClients.Remove(clientId))
                return;
            SceneManager.OnClientLeft(clientId);
            SpawnManager.DespawnOwnedBy(clientId);
            OnClientDisconnectCallback?.Invoke(clientId);
            OnConnectionEvent?.Invoke(this, new ConnectionEventData { EventType = ConnectionEvent.ClientDisconnected, ClientId = clientId });
            foreach (var observer in m_Observers)
                Send(observer, MessageType.PeerDisconnected, w => w.WriteRaw(clientId));
        }

        internal void Enqueue(Action action) => m_Pending.Enqueue(action);

        private void Update()
        {
            if (!IsListening)
                return;
            PollTransport();
            if (!IsListening)
                return;
            if (m_PendingHostApproval != null && !m_PendingHostApproval.Pending)
                FinishHostApproval(m_PendingHostApproval);
            FinishPendingApprovals();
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
                NetworkTickSystem.UpdateTick(now, now + m_ServerTimeOffset);
            }
        }

        /// <summary>What changed this frame goes out at its end: dirty network variables, and the server's time now and then.</summary>
        private void LateUpdate()
        {
            if (IsListening)
                SendDirtyVariables();
        }
    }
}

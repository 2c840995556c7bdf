/*
 * Runs the host side of a local multi-user session: Start clears the user registry, opens the UDP
 * receiver and sender, starts the connection-request listener, marks the connection registry as
 * host, creates a session and then begins broadcasting its id. Start-up failures on this path go
 * through UpdateFailedToStartServer into ShutDown. ShutDown sets _isShutDown, which lets Start
 * abandon its remaining steps and turns repeated shutdowns into no-ops. Stop tears down the
 * broadcaster, sender, receiver and listener and nulls each one, so a later Start builds fresh
 * instances. Join-request changes to the shared user registry are serialized through
 * _joinRequestLock.
 */
using System;
using System.Collections.Generic;
using System.Net;
using CalriNia.Services.MultiUser.Modules;
using CalriNia.Services.MultiUser.Modules.Threading;
using CalriNia.Services.MultiUser.SubServices.SessionHandler;
using Cysharp.Threading.Tasks;

namespace CalriNia.Services.MultiUser
{
    public class LocalServer

    {
        /// <summary>
        /// Raised with the broadcaster's address list each time it reports a change; forwarded
        /// through BroadcastSender_IpAddressListChanged.
        /// </summary>
        public Action<List<SerializedIpAddress>> SenderAddressesUpdated;

        private BroadcastSender _broadcastSender = null;
        public BroadcastSender BroadcastSender => _broadcastSender;

        private LocalUdpSender _udpSender = null;
        private LocalUdpReceiver _udpReceiver = null;

        private ConnectionRequestListener _connectionRequestListener = null;

        /// <summary>
        /// Shared by Reset and the lost-connection path so their user-registry changes cannot
        /// interleave.
        /// </summary>
        private readonly object _joinRequestLock = new object();

        private UserRegistry _userRegistry => _service.UserRegistry;
        private NetworkConnectionRegistry _networkConnectionRegistry => _service.NetworkConnectionRegistry;

        protected string Name = "Local Server";
        private MultiUserService _service;
        public MultiUserService Service => _service;
        /// <summary>
        /// The cast runs on every access, so the service's session handler must be a
        /// LocalSessionHandler whenever this server touches it, or an InvalidCastException is
        /// thrown.
        /// </summary>
        private LocalSessionHandler _sessionHandler => (LocalSessionHandler)_service.SessionHandler;
        public int LocalServerPort => _service.LocalServerPort;

        private bool _isShutDown = false;

        public LocalServer(MultiUserService service)
        {
            _service = service;
        }
        
        public void Start()
        {
            // Cleared first so a server that was shut down earlier can be started again.
            _isShutDown = false;

            _userRegistry.Clear();
            CreateLocalChannels();
            // CreateLocalChannels signals failure by calling UpdateFailedToStartServer, which sets
            // _isShutDown; returning here keeps a session from being created on a server that
            // already shut down.
            if (_isShutDown)
            {
                return;
            }
            StartListeningForIncomingClientRequests();
            // The listener method is async void, so this check only sees a shutdown that happened
            // before the listener's Start first yielded; a later failure shuts the server down
            // after Start has returned.
            if (_isShutDown)
            {
                return;
            }
            _networkConnectionRegistry.SetAsHost();

            // Create session id and name
            string newId = _sessionHandler.CreateSessionId();
            // The session must exist before StartBroadcasting, which reads its UniqueId.
            _sessionHandler.CurrentSession = new SessionInfo(newId);
            UpdateSessionCreated();

            StartBroadcasting();
        }

        /// <summary>
        /// Any exception from the listener's Start is caught here and turned into a failed-start
        /// shutdown instead of escaping the async void method.
        /// </summary>
        private async void StartListeningForIncomingClientRequests()
        {
            _connectionRequestListener = new ConnectionRequestListener(_service, this);

            try
            {
                await _connectionRequestListener.Start();
            }
            catch (Exception)
            {
                UpdateFailedToStartServer();
            }
        }

        private void StartBroadcasting()
        {
            // An earlier broadcaster is stopped before it is replaced by the new one.
            _broadcastSender?.Stop();

            var sessionId = _sessionHandler.CurrentSession.UniqueId;
            _broadcastSender = new BroadcastSender(_service)
            {
                SessionId = sessionId
            };
            _broadcastSender.IpAddressListChanged += BroadcastSender_IpAddressListChanged;
            _broadcastSender.Start();
        }

        private void UpdateSessionCreated()
        {
            // The host takes connection id 0, then the state and session-created notifications
            // follow in that order.
            _service.UpdateLocalConnectionId(0);
            _service.UpdateConnectionState(ConnectionState.ConnectedAsHost);
            _sessionHandler.OnSessionCreated();
        }

        /// <summary>
        /// The sender is created only when the receiver started; a failure at either step reports a
        /// failed start and leaves the later step undone.
        /// </summary>
        private void CreateLocalChannels()
        {
            _udpReceiver = new LocalUdpReceiver(_service)
            {
                ServerPort = _service.LocalServerPort
            };
            var success = _udpReceiver.Start();
            if (!success)
            {
                string errorMsg = $"{Name}: Could not start UDP receiver!";
                _service.DebugLogError(errorMsg);
                UpdateFailedToStartServer();
                return;
            }

            _udpSender = new LocalUdpSender(_service);
            _udpSender.Failed += UdpSender_Failed;
            success = _udpSender.Start();
            if (!success)
            {
                UpdateFailedToStartServer();
            }
        }

        public async UniTask SendUdpPackage(ByteBuffer udpMessage, IPEndPoint remoteEndPoint)
        {
            // Outgoing packages leave through the receiver's socket, not through _udpSender.
            await _udpReceiver.SendUdpPackage(udpMessage, remoteEndPoint);
        }

        public void Stop()
        {
            try
            {
                ResetThreads();
            }
            catch (Exception ex)
            {
                string warningMsg = $"{"Stopping Server. Errors occurred..."} {Environment.NewLine} Exception: {ex}";
                _service.DebugLogWarning(warningMsg);
            }
        }

        private void BroadcastSender_IpAddressListChanged(List<SerializedIpAddress> broadcastIps)
        {
            OnSenderAddressesUpdated(broadcastIps);
        }

        private void OnSenderAddressesUpdated(List<SerializedIpAddress> broadcastIps)
        {
            SenderAddressesUpdated?.Invoke(broadcastIps);
        }

        public void UpdateConnectionLostDuringPendingJoinRequest(NetworkConnection networkConnection)
        {
            // The pending join request is removed and the service notified under the lock; the
            // connection is closed after the lock is released.
            lock (_joinRequestLock)
            {
                var connectionId = networkConnection.ConnectionId;

                _userRegistry.RemoveJoinRequest(connectionId);

                OnTempConnectionLostAfterJoinRequest();
            }

            networkConnection.Close();
        }

        private void ShutDown()
        {
            // Makes ShutDown idempotent, so a failed start and a fatal error arriving together run
            // teardown once.
            if (_isShutDown)
            {
                return;
            }

            _isShutDown = true;

            Stop();
            // Teardown stops the workers first, then detaches the server from the session handler.
            _sessionHandler.RemoveServer();
        }

        private void OnTempConnectionLostAfterJoinRequest()
        {
            _service.OnTempConnectionLostAfterJoinRequest();
        }

        private void UpdateFailedToStartServer()
        {
            ShutDown();

            // Differs from UpdateFatalServerError only in the notification: here session creation
            // is reported as failed.
            _sessionHandler.OnCreateSessionFailed();
        }

        public void UpdateFatalServerError()
        {
            ShutDown();

            _service.OnSessionClosed();
        }

        /// <summary>
        /// A sender failure after start-up counts as fatal: the server shuts down and the session
        /// is reported closed.
        /// </summary>
        private void UdpSender_Failed(FailedArgs args)
        {
            string msg = $"{Name}: Udp sender failed.";
            _service.DebugLog(msg);
            UpdateFatalServerError();
        }

        public void SendUnreliableCommand(BaseOutCommand command)
        {
            _udpSender.AddCommand(command);
        }

        public void SendRemainingUnreliableBuffers()
        {
            _udpSender.SendRemainingUdpBuffers();
        }

        private void ResetThreads()
        {
            // Each worker is stopped, then nulled; the null-conditional calls let this run after a
            // partial start.
            _broadcastSender?.Stop();
            _broadcastSender = null;

            _udpSender?.Stop();
            _udpSender = null;

            _udpReceiver?.Stop();
            _udpReceiver = null;

            _connectionRequestListener?.Stop();
            _connectionRequestListener = null;
        }

        public void Reset()
        {
            // Only clears users; the network workers keep running.
            lock (_joinRequestLock)
            {
                _userRegistry.Clear();
            }
        }
    }

}

/*
 * Runs multi-user sessions over the local network, either as host through a LocalServer or as
 * client through a LocalClient. Start clears known sessions, starts the TCP sender and a broadcast
 * receiver whose messages feed the SessionRegistry, and puts the service into the searching state
 * that RequestJoinSession requires. UpdateSessions must be polled so timed-out sessions are swept,
 * and StopSessionDiscovery ends the receiver and resets discovery state. Whether LocalServer is
 * set decides the role, so unreliable and UDP sends follow whichever endpoint exists.
 */
using System.Diagnostics;
using Cysharp.Threading.Tasks;
using CalriNia.VeldeLin.Core.Application;
using CalriNia.Services.MultiUser.Modules.Threading;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace CalriNia.Services.MultiUser.SubServices.SessionHandler
{
    public class LocalSessionHandler : BaseSessionHandler
    {
        /// <summary>
        /// Holds the sessions found through broadcasts; created once in the constructor and kept
        /// for the lifetime of this handler.
        /// </summary>
        private                readonly SessionRegistry                 _sessionRegistry;
        public                 LocalClient                              LocalClient { get; private set; }
        /// <summary>
        /// The role comes only from LocalServer: CreateSession sets it, while CloseSession and
        /// RemoveServer clear it, which moves unreliable sends back to LocalClient.
        /// </summary>
        public                 bool                                     IsServer           => LocalServer != null;
        public                 int                                      BroadCastPort      => Service.LocalBroadCastPort;
        public                 AutoIncrementConnectionPortHandler       AutoPortIncrementer => _autoConnectionPortHandler;
        public                 PortRangeHandler                         PortHandler        => _autoConnectionPortHandler.PortHandler;
        protected              LocalServer                              LocalServer        { get; private set; }
        protected              string                                   Name               => "Local Session Handler";
        private                BroadcastReceiver                        _broadCastReceiver;
        private          AutoIncrementConnectionPortHandler               _autoConnectionPortHandler;
        private           LocalTcpSender                                  _tcpSender;
        /// <summary>
        /// Measures time since the last timeout sweep; Start runs it, and Reset stops and zeroes
        /// it, so UpdateSessions does no sweeps between StopSessionDiscovery and the next Start.
        /// </summary>
        private readonly Stopwatch                                        _timeOutRemoverWatch    = new Stopwatch();
        private const int REMOVE_TIMEOUT_INTERVAL_MS = 300; 

        #region setup
        public LocalSessionHandler(MultiUserService service) : base(service)
        {
            _sessionRegistry = new SessionRegistry(this);
            _autoConnectionPortHandler = new AutoIncrementConnectionPortHandler(service);
        }
        
        protected override void Start()
        {
            MultiUserModel.IsPhotonConnectionLost = false;
            _sessionRegistry.ClearSessions();
            _timeOutRemoverWatch.Start();
            StartLocalTransmissionModule();
            // The previous receiver is unsubscribed before it is replaced, so a repeated Start
            // leaves only the new receiver feeding the registry.
            if (_broadCastReceiver != null) _broadCastReceiver.BroadcastReceived -= BroadCastReceiver_ReceivedBroadcastMessage;
            _broadCastReceiver = new BroadcastReceiver(Service) {BroadCastPort  = BroadCastPort};
            _broadCastReceiver.BroadcastReceived += BroadCastReceiver_ReceivedBroadcastMessage;
            _broadCastReceiver.Start();
            // RequestJoinSession only proceeds while the service is in this state.
            Service.UpdateConnectionState(CalriNia.Services.MultiUser.ConnectionState.LocalSearchingRooms);
            OnStarted(this);
        }

        
        #endregion setup

        #region session handling
        public override void CreateSession()
        {
            // Stopping discovery first also resets the registry, CurrentSession, LocalIpAddress
            // and any previous LocalServer before the new server is built.
            StopSessionDiscovery();
            Service.UserRegistry.Clear();
            ClearSessionMap();
            // With LocalClient cleared and LocalServer set below, IsServer becomes true and every
            // send goes through the server.
            LocalClient = null;
            if (Application.isEditor || Application.platform == RuntimePlatform.WindowsPlayer)
            {
                // this handling is important to find a free port before server start, if this instance is host and other is a client on same device already
                if (!_autoConnectionPortHandler.IsPortFree(Service.LocalServerPort))
                    _autoConnectionPortHandler.AutoIncrementConnectionPort();
            }

            LocalServer = new LocalServer(Service) {SenderAddressesUpdated = LocalServer_UpdatedBroadcastSenders};
            LocalServer.Start();
        }

        public override void RequestJoinSession(SessionInfo sessionInfo)
        {
            // Any other state, such as hosting or already being connected, makes the request
            // return without effect.
            if (Service.ConnectionState != CalriNia.Services.MultiUser.ConnectionState.LocalSearchingRooms)
            {
                return;
            }
            
            
            if (Application.isEditor || Application.platform == RuntimePlatform.WindowsPlayer)
            {
                // this handling is important to find a free port before server start, if this instance is host and other is a client on same device already
                if (!_autoConnectionPortHandler.IsPortFree(Service.LocalServerPort))
                    _autoConnectionPortHandler.AutoIncrementConnectionPort();
            }

            // A new LocalClient is made for every request, and the join itself runs inside
            // JoinSession.
            LocalClient = new LocalClient(this);
            LocalClient.JoinSession(sessionInfo);
        }


        /// <summary>
        /// The client stops first, then discovery and the session list, and only then are all
        /// network connections closed and the TCP sender stopped before OnStopped is raised.
        /// </summary>
        protected override void Stop()
        {
            LocalClient?.Stop();
            StopSessionDiscovery();
            ClearSessionMap();
            StopLocalTransmissionModule();
            OnStopped();
        }

        #endregion

        public void StopSessionDiscovery()
        {
            if (_broadCastReceiver != null)
            {
                // Unsubscribing before Stop keeps a late broadcast from adding a session after the
                // reset below.
                _broadCastReceiver.BroadcastReceived -= BroadCastReceiver_ReceivedBroadcastMessage;
                _broadCastReceiver.Stop();
                _broadCastReceiver = null;
            }

            Reset();
        }

        private void Reset()
        {
            _timeOutRemoverWatch.Stop();
            _timeOutRemoverWatch.Reset();
            _sessionRegistry.Reset();
            CurrentSession = null;
            LocalIpAddress = null;
            LocalServer?.Reset();
        }

        #region Session네트워킹
        /// <summary>
        /// Expected to be called repeatedly: with calls every 100 ms the sweep runs on the fourth
        /// call, once more than 300 ms have passed, and Restart then starts the next period from
        /// zero.
        /// </summary>
        public override void UpdateSessions()
        {
            if (_timeOutRemoverWatch.ElapsedMilliseconds > REMOVE_TIMEOUT_INTERVAL_MS)
            {
                _timeOutRemoverWatch.Stop();
                _sessionRegistry.RemoveTimedOutSessions();
                _timeOutRemoverWatch.Restart();
            }
        }
        
        public void RemoveServer()
        {
            LocalServer = null;
        }
        #endregion

        public override void LeaveSession()
        {
            // Only a connected client may leave; in any other state the call does nothing.
            if (Service.ConnectionState != CalriNia.Services.MultiUser.ConnectionState.ConnectedAsClient) return;
            _autoConnectionPortHandler.ResetAutoIncrementData();
            UpdateDisconnectedFromSession();
        }

        public override void CloseSession()
        {
            if (Service.ConnectionState != CalriNia.Services.MultiUser.ConnectionState.ConnectedAsHost)
            {
                Service.DebugLogWarning("Only host may close the session. Clients only can leave a session.");
                return;
            }

            // The flag is set before the server is stopped and before the service is told that the
            // session closed.
            MultiUserModel.IsClosingSession = true;
            _autoConnectionPortHandler.ResetAutoIncrementData();
            if (LocalServer != null)
            {
                LocalServer.Stop();
                RemoveServer();
            }

            Service.OnSessionClosed();
        }

        private void LocalServer_UpdatedBroadcastSenders(System.Collections.Generic.List<SerializedIpAddress> localIpList)
        {
            Service.OnUpdatedBroadCastSenders(localIpList);
        }

        private void BroadCastReceiver_ReceivedBroadcastMessage(SessionBroadcastInfo newSessionBroadcast)
        {
            _sessionRegistry.UpdateNewBroadCast(newSessionBroadcast);
        }

        public void OnErrorInSession(FailedArgs args)
        {
            // Any session error is logged and then handled exactly like a disconnect.
            CalnoDex.DebugLogError($"[{GetType()}] Error in session. {args}");
            UpdateDisconnectedFromSession();
        }

        public void ClearSessionMap()
        {
            _sessionRegistry.ClearSessions();
        }

        private void StartLocalTransmissionModule()
        {
            _tcpSender = new LocalTcpSender(Service);
            _tcpSender.Start();
        }

        private void StopLocalTransmissionModule()
        {
            // Expects Start to have created _tcpSender; all connections are closed before the
            // sender's buffer is cleared and the sender stopped.
            Service.NetworkConnectionRegistry?.CloseAll();
            _tcpSender.ResetBuffer();
            _tcpSender.Stop();
        }

        public override void SendReliable(ReliableOutCommand command)
        {
            // Reliable commands always use the single TCP sender, whatever the role; without it
            // the command is dropped with a warning.
            if (_tcpSender == null)
            {
                Service.DebugLogWarning("can not send reliable command. no tcp sender available.");
                return;
            }

            _tcpSender.Send(command);
        }

        public override void SendUnreliableCommand(BaseOutCommand command)
        {
            // The role picks the endpoint; if that endpoint is null the command is silently
            // dropped.
            if (!IsServer)
            {
                LocalClient?.SendUnreliableCommand(command);
            }
            else
            {
                LocalServer?.SendUnreliableCommand(command);
            }
        }

        public override void SendRemainingUnreliableBuffers()
        {
            if (!IsServer)
            {
                LocalClient?.SendRemainingUnreliableBuffers();
            }
            else
            {
                LocalServer?.SendRemainingUnreliableBuffers();
            }
        }

        public async UniTask SendUdpPackage(ByteBuffer udpMessage, System.Net.IPEndPoint remoteEndPoint)
        {
            // The client is used only when this instance is not the host and a client exists;
            // otherwise the server sends if present, and with neither the call completes without
            // sending.
            if (!IsServer && LocalClient != null)
            {
                await LocalClient.SendUdpPackage(udpMessage, remoteEndPoint);
            }
            else if (LocalServer != null)
            {
                await LocalServer.SendUdpPackage(udpMessage, remoteEndPoint);
            }
        }
    }
}

/*
 * Handles the client side of joining a remote session and the channels used once joined.
 * JoinSession marks the join as pending and starts a SessionJoinRequestSender; the host
 * connection, host address and session are read from that sender afterwards. Once the host assigns
 * an id, AssignPortAndConnectionId starts a TCP receiver, makes the connection persistent, stores
 * the id and session, and announces the join. CreateLocalChannels starts the UDP receiver and
 * sender separately. Channel failures reach the session handler as session errors or disconnects.
 */
using System.Net;
using Cysharp.Threading.Tasks;
using CalriNia.Services.MultiUser.Modules;
using CalriNia.Services.MultiUser.Modules.Threading;

namespace CalriNia.Services.MultiUser.SubServices.SessionHandler
{
    public class LocalClient
    {
        private readonly LocalSessionHandler _localSessionHandler;
        private LocalUdpReceiver _udpReceiver;
        private LocalUdpSender _udpSender;
        private SessionJoinRequestSender _clientConnector;

        /// <summary>
        /// These read through the current _clientConnector, so they hold values only between a
        /// successful JoinSession and Stop.
        /// </summary>
        private NetworkConnection _connectionToHost => _clientConnector.Connection;
        private SerializedIpAddress _hostAddress => _clientConnector.HostAddress;
        private SessionInfo _session => _clientConnector.Session;

        private NetworkConnectionRegistry _networkConnectionRegistry => _service.NetworkConnectionRegistry;
        private MultiUserService _service => _localSessionHandler.Service;

        public LocalClient(LocalSessionHandler sessionHandler)
        {
            _localSessionHandler = sessionHandler;
        }

        public void JoinSession(SessionInfo remoteSessionInfo)
        {
            // The pending state is announced before the connector starts, so a start failure
            // follows it with OnJoinSessionFailed(Error).
            _service.OnJoinRequestPending(remoteSessionInfo);
            _service.UpdateConnectionState(ConnectionState.LocalPendingJoin);

            _clientConnector = new SessionJoinRequestSender(_service) { RemoteSessionInfo = remoteSessionInfo };
            if (!_clientConnector.Start())
            {
                _service.DebugLogError($"Could not start connection thread.");
                _clientConnector.Stop();
                _clientConnector = null;
                _localSessionHandler.OnJoinSessionFailed(SessionJoinResponseType.Error);
                return;
            }
        }

        public void AssignPortAndConnectionId(int newConnectionId)
        {
            // The receiver is started first and then passed to ToPersistentConnection; if it
            // fails, the client is marked disconnected and nothing else changes.
            if (!CreateReliableMessageReceiver(out LocalTcpReceiver sessionTcpReceiver))
            {
                _service.DebugLogError($"Could not create reliable message receiver for session.");
                _localSessionHandler.UpdateDisconnectedFromSession();
                return;
            }

            // Failure and disconnect handlers are attached before the connection becomes
            // persistent.
            sessionTcpReceiver.Failed += TcpReceiver_Crashed;
            sessionTcpReceiver.Disconnected += TcpReceiver_Disconnected;

            _connectionToHost.Disconnected += Connection_Disconnected;
            _connectionToHost.ToPersistentConnection(sessionTcpReceiver, _hostAddress.Port);

            // The connection state and OnSessionJoined come only after the id and CurrentSession
            // are set, so handlers see final values.
            _service.UpdateLocalConnectionId(newConnectionId);
            _localSessionHandler.CurrentSession = _session;

            _service.UpdateConnectionState(ConnectionState.ConnectedAsClient);
            _service.OnSessionJoined(_session);
        }

        public bool CreateLocalChannels()
        {
            // The UDP receiver uses the local server port. If it fails, the sender is never
            // created and the client is marked disconnected.
            _udpReceiver = new LocalUdpReceiver(_service) { ServerPort = _service.LocalServerPort };
            if (!_udpReceiver.Start())
            {
                _service.DebugLogError($"Could not get persistent Udp receiver thread");
                _localSessionHandler.UpdateDisconnectedFromSession();
                return false;
            }
            _udpSender = new LocalUdpSender(_service);
            // Failed is hooked before Start, so the handler is in place as soon as the sender
            // runs.
            _udpSender.Failed += UdpSender_Failed;
            if (!_udpSender.Start())
            {
                _service.DebugLogError($"Could not get persistent Udp sender thread");
                _localSessionHandler.UpdateDisconnectedFromSession();
                return false;
            }

            return true;
        }

        public async UniTask SendUdpPackage(ByteBuffer udpMessage, IPEndPoint remoteEndPoint)
        {
            // Outgoing packages to an explicit endpoint go through the UDP receiver, not through
            // _udpSender.
            await _udpReceiver.SendUdpPackage(udpMessage, remoteEndPoint);
        }

        private bool CreateReliableMessageReceiver(out LocalTcpReceiver sessionTcpReceiver)
        {
            sessionTcpReceiver = new LocalTcpReceiver(_service) { Connection = _connectionToHost };
            if (!sessionTcpReceiver.Start())
            {
                return false;
            }
            return true;
        }

        private void UdpSender_Failed(FailedArgs args)
        {

            VeldeLin.Core.Application.CalnoDex.DebugLogError($"[{GetType()}] Udp sender failed. {args}");
            // Each handler unsubscribes itself, so a channel reports its failure to the session
            // handler at most once.
            _udpSender.Failed -= UdpSender_Failed;
            _localSessionHandler.OnErrorInSession(args);
        }

        private void TcpReceiver_Crashed(FailedArgs args)
        {
            VeldeLin.Core.Application.CalnoDex.DebugLogError($"[{GetType()}] Tcp Receiver crashed. {args}");

            args.Sender.Failed -= TcpReceiver_Crashed;
            // A crashed receiver closes the host connection before the error is passed on.
            _networkConnectionRegistry.CloseConnection(_connectionToHost);
            _localSessionHandler.OnErrorInSession(args);
        }

        private void TcpReceiver_Disconnected(FailedArgs args)
        {
            args.Sender.Disconnected -= TcpReceiver_Disconnected;
            _localSessionHandler.UpdateDisconnectedFromSession();
        }

        private void Connection_Disconnected(LocalSocketError error, NetworkConnection connection)
        {
            _connectionToHost.Disconnected -= Connection_Disconnected;
            _localSessionHandler.UpdateDisconnectedFromSession();
        }

        public void SendUnreliableCommand(BaseOutCommand command)
        {
            _udpSender.AddCommand(command);
        }

        public void SendRemainingUnreliableBuffers()
        {
            // Does nothing when the channels were never created or have already been stopped.
            _udpSender?.SendRemainingUdpBuffers();
        }

        public void Stop()
        {
            // Stops only the connector and the UDP channels; the TCP receiver and the host
            // connection are not touched here.
            _service.DebugLog("Stopping client...");

            if (_clientConnector != null)
            {
                _clientConnector.Stop();
                _clientConnector = null;
            }

            if (_udpReceiver != null)
            {
                _udpReceiver.Stop();
                _udpReceiver = null;
            }
            if (_udpSender != null)
            {
                _udpSender.Stop();
                _udpSender = null;
            }
        }
    }
}

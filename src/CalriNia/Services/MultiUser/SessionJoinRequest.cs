/*
 * Represents one pending request from a client to join this host's session, together with its
 * temporary connection. Accept starts a TCP receiver on that connection and promotes it to a
 * persistent connection at the requester's port. It then sends an Accepted response carrying the
 * connection id. Deny sends a Declined response and then drops the request. After acceptance,
 * either receiver event tells the service the client left and closes the connection in the
 * registry.
 */
using Cysharp.Threading.Tasks;
using CalriNia.Services.MultiUser.Modules;
using CalriNia.Services.MultiUser.Modules.Threading;
using CalriNia.Services.MultiUser.SubServices.SessionHandler;
using System;

namespace CalriNia.Services.MultiUser
{
    public class SessionJoinRequest
    {
        protected string Name = "Session Join Request";
        /// <summary>
        /// Used as the user-registry key for the pending request and as the receiver id of the
        /// accept response.
        /// </summary>
        public int SenderId;
        public SerializedIpAddress RequesterAddress;
        public string RequesterDisplayName;
        public NetworkConnection Connection = null;

        private UserRegistry _userRegistry => _service.MultiUserModel.UserRegistry;
        private NetworkConnectionRegistry _networkConnectionRegistry => _service.NetworkConnectionRegistry;
        private LocalSessionHandler _sessionHandler => (LocalSessionHandler)_service.SessionHandler;

        private LocalServer _server;
        private MultiUserService _service => _server.Service;

        public SessionJoinRequest(LocalServer server)
        {
            _server = server;
        }

        public async UniTask Accept()
        {
            if (Connection == null)
            {
                _service.DebugLogError($"Connection not existing. Can not accept.");
                return;
            }

            // The request is removed from the registry before the receiver starts, so even a
            // failed accept is no longer pending.
            _userRegistry.RemoveJoinRequest(SenderId);

            if (!CreateReliableMessageReceiver(out var reliableReceiver))
            {
                var errorMsg = $"{Name}: Could not create reliable message receiver for session ! Closing connection.";
                _service.DebugLogError(errorMsg);

                // If we could not start the listener for the incoming messages, we will not continue
                // the session join process. Close the connection to be sure.
                _service.CloseConnection(Connection);
                return;
            }

            // Both events are subscribed before the connection becomes persistent, so disconnects
            // that happen during the handshake are also handled.
            reliableReceiver.Disconnected += LocalTcpReceiver_Disconnected;
            reliableReceiver.Failed += LocalTcpReceiver_Failed;

            string msg = $"{Name}: Join Request Accepted. Creating persistent connection...";
            _service.DebugLog(msg);

            var port = RequesterAddress.Port;
            // The connection is promoted using the port the requester reported, not the port it
            // connected from.
            Connection.ToPersistentConnection(reliableReceiver, port);

            var connectionId = Connection.ConnectionId;
            // The response data carries the new connection id, so the client learns which id it
            // was given.
            var resultCommand = CreateJoinSessionResponseCommand(connectionId, SessionJoinResponseType.Accepted);
            resultCommand.Connection = Connection;
            resultCommand.ReceiverId = SenderId;

            var sendingMsg = $"{Name}: Sending join session response...";
            _service.DebugLog(sendingMsg);

            var sendingProtocol = new SessionJoinResponse(_service);

            await sendingProtocol.Send(resultCommand);
        }

        public async UniTask Deny()
        {
            // Unlike Accept, the response data carries SenderId and the receiver is the
            // connection's id. The request is removed only after the send completes.
            var resultCommand = CreateJoinSessionResponseCommand(SenderId, SessionJoinResponseType.Declined);
            resultCommand.Connection = Connection;
            resultCommand.ReceiverId = Connection.ConnectionId;

            var sendingProtocol = new SessionJoinResponse(_service);

            await sendingProtocol.Send(resultCommand);

            _userRegistry.RemoveJoinRequest(SenderId);
        }

        private bool CreateReliableMessageReceiver(out LocalTcpReceiver reliableReceiver)
        {
            reliableReceiver = new LocalTcpReceiver(_service)
            {
                Connection = Connection
            };

            var success = reliableReceiver.Start();
            if (!success)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Both handlers are unsubscribed first, so a receiver that raises both Failed and
        /// Disconnected is cleaned up only once.
        /// </summary>
        private void LocalTcpReceiver_Failed(FailedArgs args)
        {
            var remoteClient = (LocalTcpReceiver)args.Sender;
            var connection = remoteClient.Connection;

            remoteClient.Disconnected -= LocalTcpReceiver_Disconnected;
            remoteClient.Failed -= LocalTcpReceiver_Failed;

            string msg = $"{Name}: Local Tcp receiver failed !";
            _service.DebugLogWarning(msg);

            UpdateClientDisconnected(connection);
        }


        private void LocalTcpReceiver_Disconnected(FailedArgs args)
        {
            var remoteClient = (LocalTcpReceiver)args.Sender;

            remoteClient.Disconnected -= LocalTcpReceiver_Disconnected;
            remoteClient.Failed -= LocalTcpReceiver_Failed;

            string msg = $"{Name} Local tcp receiver disconnected !";
            _service.DebugLogWarning(msg);

            var connection = remoteClient.Connection;
            UpdateClientDisconnected(connection);
        }

        /// <summary>
        /// The service is notified before the registry closes the connection, so the connection id
        /// is read while the connection is still registered.
        /// </summary>
        private void UpdateClientDisconnected(NetworkConnection connection)
        {
            var connectionId = connection.ConnectionId;
            _service.UpdateClientDisconnectedFromHost(connectionId);

            _networkConnectionRegistry.CloseConnection(connection);
        }

        /// <summary>
        /// Every response is sent through the local session handler, which fixes the command index.
        /// </summary>
        private JoinSessionResponseCommand CreateJoinSessionResponseCommand(int senderId, SessionJoinResponseType responseType)
        {
            return new JoinSessionResponseCommand(_sessionHandler)
            {
                CommandArgs = new SessionJoinResponseData(responseType, senderId)
            };
        }
    }
}

/*
 * Serves one newly accepted TCP client. It registers a temporary network connection, then reads
 * one message made of an int-sized length prefix followed by that many bytes, polling the stream
 * every 50 ms. It checks that the message is a join-session request for the session handler,
 * decodes it, records it in the user registry and passes it to the service. Validation and
 * decoding read the same byte segment one after the other, so the header bytes are used up before
 * the payload is read. If a failure is caught, the temporary connection is closed. A disconnect
 * also tells the local server that a pending join was lost.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using CalriNia.VeldeLin.Definitions.Serialization;
using CalriNia.Services.MultiUser.Modules.Threading;
using UnityEngine;

namespace CalriNia.Services.MultiUser.SubServices.SessionHandler
{
    public class ConnectionRequestReceiver : ManagedTcpTransmissionClient
    {
        /// <summary>
        /// Set in Run before any reading. While it is null, CloseConnection does nothing and the
        /// request is ignored.
        /// </summary>
        private NetworkConnection _connection;
        private NetworkStream _stream;
        private LocalServer _localServer;
        /// <summary>
        /// Expression-bodied, so every use reads the service's current registry. The cast on the
        /// next line throws if the handler is not a LocalSessionHandler.
        /// </summary>
        private UserRegistry _userRegistry => Service.UserRegistry;
        private LocalSessionHandler _sessionHandler => (LocalSessionHandler)Service.SessionHandler;
        /// <summary>
        /// Caps the first buffer allocation. Longer messages grow past it by doubling.
        /// </summary>
        private const int RECEIVE_CHUNK_SIZE = 8192;

        public override string Name => "ConnectionRequestReceiver";

        public ConnectionRequestReceiver(MultiUserService service, LocalServer localServer) : base(service)
        {
            _localServer = localServer;
        }

        public override void Run()
        {
            try
            {
                var address = ((IPEndPoint)TcpClient.Client.RemoteEndPoint).Address;
                var msg = $"New client connected. Client address: {address}";
                Service.DebugLog(msg);
                OnStarted();

                Service.DebugLog("Creating temporary connection.");
                // The connection must exist before reading, because the sender id and any later
                // close or disconnect handling go through it.
                _connection = NetworkConnectionRegistry.CreateTemporaryConnection(this);
                Service.DebugLog("Waiting for connection request.");

                WaitForIncomingConnectionRequestCommand();
                DebugLog("New client connection was established. Thread is ending successfully...");
                OnStopped();
            }
            catch (DisconnectedException e)
            {
                // The connection is closed before OnDisconnected runs. The override of
                // OnDisconnected reports the lost pending join to the local server.
                CloseConnection();
                OnDisconnected(new FailedArgs(this, e));
            }
            catch (ThreadAbortException) { CloseConnection(); }
            catch (Exception ex)
            {
                // Here failure is reported before closing, which is the reverse of the disconnect
                // branch.
                OnFailed(new FailedArgs(this, ex));
                CloseConnection();
            }
        }

        private void CloseConnection()
        {
            if (_connection == null) { return; }
            DebugLog("Closing connection!");
            NetworkConnectionRegistry.CloseConnection(_connection);
        }

        private void WaitForIncomingConnectionRequestCommand()
        {
            var client = TcpClient;
            _stream = client.GetStream();

            // A negative prefix makes the buffer allocation throw, and Run's general catch reports
            // that exception. A zero prefix gives an empty segment.
            var length = ReadStreamContentLength();
            var bytes = ReadStreamContentBytes(length);
            // This check runs only after the whole message has been consumed, so with no
            // connection the bytes are dropped and only an error is logged.
            if (_connection == null)
            {
                var errorMsg = $"Could not find connection for {client.Client.RemoteEndPoint} -> ignored!";
                Service.DebugLogError(errorMsg);
                return;
            }

            int senderId = _connection.ConnectionId;
            // The temporary connection's id becomes the sender id, which is the key used for
            // duplicate join requests.
            var joinSessionCommand = new ConnectionRequestInCommand(Service) { SenderId = senderId, Bytes = bytes, Connection = _connection };
            ParseConnectionRequest(joinSessionCommand);
        }

        private void ParseConnectionRequest(ConnectionRequestInCommand joinSessionCommand)
        {
            var msg = $"{Name}: Received connection request from client, parsing...";
            Service.DebugLog(msg);
            var connection = joinSessionCommand.Connection;
            try
            {
                // Validation advances Bytes by reference, so it must run before
                // ReadSynchronizable. The payload is then read from just after the header.
                if (!IsValidJoinSessionRequest(joinSessionCommand))
                {
                    Service.CloseConnection(connection);
                    return;
                }
                var buffer = joinSessionCommand.SerializationProvider;

                SessionJoinRequestData joinRequestData = buffer.ReadSynchronizable<SessionJoinRequestData>(ref joinSessionCommand.Bytes);
                var joinSessionRequest = new SessionJoinRequest(_localServer) { SenderId = joinSessionCommand.SenderId, RequesterAddress = joinRequestData.Address, RequesterDisplayName = joinRequestData.DisplayName, Connection = connection };

                int senderId = joinSessionRequest.SenderId;

                // A repeated sender id keeps the first stored request, but the service is still
                // notified with the new one.
                if (!_userRegistry.HasJoinRequest(senderId))
                {
                    _userRegistry.AddJoinRequest(joinSessionRequest);
                }

                Service.OnReceivedJoinSessionRequest(joinSessionRequest);
            }
            catch (Exception exception)
            {
                // Any exception here is turned into a warning and a closed connection instead of
                // reaching Run, so Run still logs success and calls OnStopped. Such exceptions
                // include a failed handler cast or a malformed payload.
                var errorMsg = "Failed to handle connection request data" +
                    $"-> Closing connection to client !\n\n{exception.GetType()} - " +
                    exception.Message + "\n\n" +
                    exception.StackTrace;
                Service.DebugLogWarning(errorMsg);
                Service.CloseConnection(connection);
            }
        }

        private bool IsValidJoinSessionRequest(ReliableInCommand command)
        {
            var buffer = command.SerializationProvider;
            // The first byte must equal the session handler's subservice index.
            byte senderSubserviceIndex = buffer.ReadByte(ref command.Bytes);
            if (senderSubserviceIndex != _sessionHandler.Index)
            {
                var errorMsg = $"Received message for wrong subService {senderSubserviceIndex}! " +
                    $"Expected session handler index {_sessionHandler.Index} -> Assuming malicious -> " +
                    "Cutting the connection!";

                Service.DebugLogError(errorMsg);

                return false;
            }

            // The second field must be the JoinSessionRequest command. Anything else is rejected
            // and the caller closes the connection.
            var sessionCommand = buffer.ReadEnum<SessionCommands>(ref command.Bytes);
            if (sessionCommand != SessionCommands.JoinSessionRequest)
            {
                var errorMsg = $"Received message with command {sessionCommand}! " +
                    $"Expected {SessionCommands.JoinSessionRequest} -> Assuming malicious -> Cutting the connection!";
                Service.DebugLogError(errorMsg);
                return false;
            }

            return true;
        }

        private int ReadStreamContentLength()
        {
            // Reads exactly SizeofINT bytes through the same polling reader, then decodes them as
            // the message length.
            var bytes = ReadStreamContentBytes(SerializationProvider.SizeofINT);
            return SerializationProvider.ReadInt(ref bytes);
        }

        protected override void OnDisconnected(FailedArgs args)
        {
            var msg = $"{Name}: disconnected.";
            Service.DebugLog(msg);

            // Runs before the base handler so that the local server can update its pending join
            // state for this connection.
            _localServer.UpdateConnectionLostDuringPendingJoinRequest(_connection);
            base.OnDisconnected(args);
        }

        public override void Reset()
        {
            // The base reset runs first. Errors from closing or disposing the client are only
            // logged.
            base.Reset();
            try
            {
                TcpClient?.Close();
                TcpClient?.Dispose();
            }
            catch (Exception ex)
            {
                Service.DebugLogException(ex);
            }
        }

        private ArraySegment<byte> ReadStreamContentBytes(int messageLength)
        {
            // Blocks until the first bytes arrive, checking the client's connection on every 50 ms
            // pass.
            while (!_stream.CanRead || !_stream.DataAvailable)
            {
                CheckIfTcpClientIsConnected();
                System.Threading.Thread.Sleep(50);
            }

            // the buffer grows with the data actually received, up to the announced length
            var data = new byte[Math.Min(messageLength, RECEIVE_CHUNK_SIZE)];
            int totalBytesRead = 0;
            // If IsExited becomes true, reading stops before the announced length is reached.
            while (totalBytesRead < messageLength && !IsExited)
            {
                CheckIfTcpClientIsConnected();
                if (!_stream.CanRead || !_stream.DataAvailable)
                {
                    System.Threading.Thread.Sleep(50);
                    continue;
                }
                if (totalBytesRead == data.Length)
                {
                    // Example: for a length of 20000 the buffer goes 8192, then 16384, then 20000.
                    // The long cast keeps the doubling from overflowing int.
                    Array.Resize(ref data, (int)Math.Min(messageLength, (long)data.Length * 2));
                }
                // Read may return fewer bytes than asked for, so the offset accumulates across
                // passes.
                totalBytesRead += _stream.Read(data, totalBytesRead, data.Length - totalBytesRead);
            }
            // The segment covers the whole array, whose size equals the announced length once
            // every resize has happened.
            return new ArraySegment<byte>(data);
        }
    }

    /// <summary>
    /// Carries the temporary connection alongside the bytes, so parsing can close that connection
    /// or attach it to the join request.
    /// </summary>
    public class ConnectionRequestInCommand : ReliableInCommand
    {
        public NetworkConnection Connection;
        public ConnectionRequestInCommand(MultiUserService service) : base(service)
        {
        }
    }
}

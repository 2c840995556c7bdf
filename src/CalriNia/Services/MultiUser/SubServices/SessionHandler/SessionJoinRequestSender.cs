/*
 * Performs one join handshake with a host over TCP. Run connects to the first address of
 * RemoteSessionInfo, registers a temporary connection carrying pending info, stops session
 * discovery, then sends a length-prefixed join request and blocks until the length-prefixed
 * response arrives. An accepted response creates the client's channels and hands it the connection
 * id assigned by the host; a denial, a parse error or a failed connect is reported through
 * OnJoinSessionFailed. Reset closes the temporary connection again.
 */
using System;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Cysharp.Threading.Tasks;
using CalriNia.Services.MultiUser.Modules.Threading;
using CalriNia.Services.MultiUser.SubServices.SessionHandler;
using UnityEngine;
using System.Net.Sockets;
using CalriNia.Services.MultiUser.Modules;

namespace CalriNia.Services.MultiUser.SubServices.SessionHandler
{
    public class SessionJoinRequestSender : ManagedTcpTransmissionClient
    {
        public override string Name => "Session JoinRequest Sender";

        /// <summary>
        /// Must be set before Run; its FirstAddress is both the TCP target and the host address
        /// recorded in the pending info.
        /// </summary>
        public                                                        SessionInfo              RemoteSessionInfo;
        private                                                       NetworkConnectionRegistry _networkConnectionRegistry => Service.NetworkConnectionRegistry;
        private                                                       NetworkConnection        _tempConnection;
        public                                                        LocalSessionHandler      LocalSessionHandler  => (LocalSessionHandler)Service.SessionHandler;
        protected                                                     LocalClient              LocalClient          => LocalSessionHandler.LocalClient;
        /// <summary>
        /// These read the connected TcpClient's socket and are valid only after
        /// ConnectToServerAsync succeeded.
        /// </summary>
        private                                                       Socket                   _socket              => TcpClient.Client;
        private                                                       IPEndPoint               _localEndPoint       => (IPEndPoint)_socket.LocalEndPoint;
        private                                     const int CONNECTION_ESTABLISHMENT_TIMEOUT_MS = 3000;
        /// <summary>
        /// Caps the first receive buffer, so a large announced length does not allocate the whole
        /// buffer before data arrives.
        /// </summary>
        private                                     const int RECEIVE_CHUNK_SIZE = 8192;
        public                 bool                                   HasPendingConnection =>_tempConnection != null && _tempConnection.HasPendingConnection;
        public                 bool                                   HasTemporaryConnection => _tempConnection != null;
        /// <summary>
        /// Session and HostAddress require a temporary connection with pending info and throw
        /// otherwise.
        /// </summary>
        public                 SessionInfo                            Session                => _tempConnection.PendingConnectionInfo.SessionInfo;
        public                 NetworkConnection                      Connection             => _tempConnection;
        public                 SerializedIpAddress                    HostAddress            => _tempConnection.PendingConnectionInfo.HostAddress;

        public SessionJoinRequestSender(MultiUserService service) : base(service) { }

        /// <summary>
        /// As async void, Run returns to its caller at the first await, so every failure must be
        /// handled by the catches below; each path ends in either OnStopped or a join-failure
        /// report.
        /// </summary>
        public override async void Run()
        {
            try
            {
                OnStarted();

                if (!await ConnectToServerAsync())
                {
                    // On failure ConnectToServerAsync has already released the client and reported
                    // the join as failed.
                    return;
                }

                _tempConnection = CreateTemporaryConnection();
                if (_tempConnection == null)
                {
                    return; // error handling will happen within called functions
                }

                // Discovery is stopped only once a connection to the host exists, so a failed
                // connect leaves the session list intact.
                LocalSessionHandler.StopSessionDiscovery();
                LocalSessionHandler.ClearSessionMap();

                // A stop requested during the connect ends the run before any request is sent.
                if (IsExited) return;

                SendJoinSessionRequest();

                // Blocks this thread, polling the stream, until the whole response has arrived.
                ReceiveJoinSessionResponse();

                string message = $"{Name}: Ended successfully after receiving join session response.";
                DebugLog(message);
                OnStopped();
            }
            catch (DisconnectedException exp)
            {
                Service.DebugLogWarning(exp.Message + "\n\n" + exp.StackTrace);
                OnTransmissionFailed(exp);
            }
            catch (ThreadAbortException)
            {
                OnStopped();
            }
            catch (Exception exp)
            {
                // Unexpected errors release the TCP client and report the join as failed with
                // Error.
                string message = $"{Name} CRASHED!\n\n{exp.GetType()}: {exp.Message}\n{exp.StackTrace}";
                Service.DebugLogWarning(message);
                ProcessConnectionToServerFailed();
            }
        }

        private async UniTask<bool> ConnectToServerAsync()
        {
            // A fresh client is made for every attempt and registered with NetworkingResources;
            // ProcessConnectionToServerFailed unregisters and disposes it again.
            TcpClient = new TcpClient();
            NetworkingResources.AddTcpClient(TcpClient);

            try
            {
                try
                {
                    SerializedIpAddress remoteAddress = RemoteSessionInfo.FirstAddress;
                    // Only the first advertised address of the session is tried.
                    Task connectingTask = TcpClient.ConnectAsync(remoteAddress.IP, remoteAddress.Port);
                    await connectingTask;
                }
                catch (Exception exp)
                {
                    Service.DebugLogError(exp.Message);
                    ProcessConnectionToServerFailed();
                    return false;
                }

                if (!TcpClient.Connected)
                {
                    ProcessConnectionToServerFailed();
                    return false;
                }
            }
            catch (Exception exp)
            {
                Service.DebugLogException(exp);
                Service.DebugLogError("Join-session thread failed on start.");
                return false;
            }

            return true;
        }

        private NetworkConnection CreateTemporaryConnection()
        {
            // The local end of the connected socket is the address on which this instance reached
            // the host.
            LocalSessionHandler.LocalIpAddress = new SerializedIpAddress(_localEndPoint);

            NetworkConnection newConnection = _networkConnectionRegistry.CreateTemporaryConnection(this);
            if (newConnection == null)
            {
                Service.DebugLogError($"Could not get temp connection for {_socket.RemoteEndPoint}");
                LocalSessionHandler.OnJoinSessionFailed(SessionJoinResponseType.Error);
                return null;
            }

            // The pending info ties the host address and session to the temporary connection;
            // HasPendingConnection reads it, and ClearPendingConnection removes it once the
            // response is handled.
            ConnectionInfo info = new ConnectionInfo(newConnection)
            {
                HostAddress = RemoteSessionInfo.FirstAddress,
                SessionInfo = RemoteSessionInfo,
            };
            
            newConnection.PendingConnectionInfo = info;

            return newConnection;
        }


        private void ClosePendingConnection()
        {
            NetworkConnection connection = _tempConnection.PendingConnectionInfo.Connection;
            Service.CloseConnection(connection);
            ClearPendingConnection();
        }

        private JoinSessionOutCommand CreateJoinSessionRequest()
        {
            // The IP comes from the socket, but the port is replaced with LocalServerPort, so the
            // host learns this instance's server port rather than the temporary port of the join
            // socket.
            SerializedIpAddress localAddress = new SerializedIpAddress(_localEndPoint);
            localAddress.Port = Service.LocalServerPort;
            string remoteDisplayName = Service.DisplayName;
            SessionJoinRequestData joinRequestData = new SessionJoinRequestData(localAddress, remoteDisplayName);
            // The request carries the temporary connection id until the host assigns a real one.
            int temporaryCid = _tempConnection.ConnectionId;
            JoinSessionOutCommand command = new JoinSessionOutCommand(LocalSessionHandler, temporaryCid) {CommandArgs = joinRequestData};
            if (command.Serialize())
            {
                return command;
            }
            // A command that fails to serialize yields null, and no request is sent.
            return null;
        }

        private void ProcessConnectionToServerFailed()
        {
            // Unregisters and disposes the TCP client and clears the field so no later step reuses
            // it, then reports the join as failed with Error.
            if (NetworkingResources != null && TcpClient != null)
            {
                NetworkingResources.RemoveTcpClient(TcpClient);
            }
            try
            {
                TcpClient?.Dispose();
                TcpClient = null;
            }
            catch (Exception exp)
            {
                Service.DebugLogError(exp.Message);
            }
            LocalSessionHandler.OnJoinSessionFailed(SessionJoinResponseType.Error);
        }


        private void OnTransmissionFailed(Exception e)
        {
            LocalSessionHandler.OnJoinSessionFailed(SessionJoinResponseType.Error);
        }

        private void SendJoinSessionRequest()
        {
            JoinSessionOutCommand requestCommand = CreateJoinSessionRequest();
            if (requestCommand == null) return;
            DebugLog("Sending join session request...");
            ByteBuffer sendingBytes = requestCommand.Bytes;

            // 1.1 create byte buffer with length and data
            ByteBuffer sendBuffer = new ByteBuffer(SerializationProvider.SizeofINT + sendingBytes.Offset);
            // The prefix holds Offset, the count of serialized bytes, and the buffer was sized for
            // exactly prefix plus payload; a 37-byte command goes out as SizeofINT plus 37 bytes
            // with 37 in the prefix.
            byte[]     intBuffer  = SerializationProvider.ToBytes(sendingBytes.Offset);
            sendBuffer.Insert(intBuffer);
            sendBuffer.Insert(sendingBytes);

            NetworkStream stream = TcpClient.GetStream();
            stream.Write(sendBuffer.Array, 0, sendBuffer.Offset);
            stream.Flush();
        }

        private void ReceiveJoinSessionResponse()
        {
            // A response is read only while the service is in LocalPendingJoin and the temporary
            // connection still has pending info; otherwise the stream is left untouched.
            if (Service.ConnectionState != ConnectionState.LocalPendingJoin || !HasPendingConnection)
            {
                Service.DebugLogWarning($"Received join response. Was not expecting response -> Ignored");
                return;
            }

            DebugLog("Waiting for join session response...");
            NetworkStream stream = TcpClient.GetStream();
            // Mirrors the request framing: first an int length, then exactly that many payload
            // bytes.
            ArraySegment<byte> lengthBytes = ReadBytes(SerializationProvider.SizeofINT, stream);
            int messageLength = SerializationProvider.ReadInt(ref lengthBytes);
            ArraySegment<byte> readBytes = ReadBytes(messageLength, stream);
            int senderId = _tempConnection.ConnectionId;
            ReliableInCommand responseCommand = new ReliableInCommand(Service) {SenderId = senderId, Bytes = readBytes};
            // The receiver byte and the command enum are read only to move the cursor, so the
            // response data starts right after them.
            SerializationProvider.ReadByte(ref responseCommand.Bytes); // Receiver
            SerializationProvider.ReadEnum<SessionCommands>(ref responseCommand.Bytes);
            HandleJoinSessionResponse(responseCommand);
        }

        private void HandleJoinSessionResponse(ReliableInCommand responseCommand)
        {
            try
            {
                SessionJoinResponseData response = SerializationProvider.ReadSynchronizable<SessionJoinResponseData>(ref responseCommand.Bytes);
                if (response.ResponseType == SessionJoinResponseType.Accepted)
                {
                    DebugLog("Received join session response: Accepted.");
                    // If the channels cannot be created, the method returns before the pending
                    // info is cleared.
                    if (!LocalClient.CreateLocalChannels())
                        return;

                    // The connection id in the response is the one the host assigned, and
                    // LocalClient takes it together with its port.
                    int cidOfHost = response.ConnectionId;

                    LocalClient.AssignPortAndConnectionId(cidOfHost);
                }
                else
                {
                    DebugLog("Received join session response: Denied.");
                    // A denial is reported with the host's own response type, while parse failures
                    // below report Error.
                    LocalSessionHandler.OnJoinSessionFailed(response.ResponseType);
                }

                ClearPendingConnection();
            }
            catch (ThreadAbortException)
            {
                string message = Name + " was aborted.";
                Service.DebugLogWarning(message);
            }
            catch (Exception exp)
            {
                string message =
                    $"Error while parsing received data!\n\n{exp.GetType()} - {exp.Message}\n\n{exp.StackTrace}";
                Service.DebugLogWarning(message);
                if (LocalSessionHandler != null)
                {
                    LocalSessionHandler.OnJoinSessionFailed(SessionJoinResponseType.Error);
                }
            }
        }

        /// <summary>
        /// Blocks until exactly messageLength bytes have been read, checking the connection between
        /// polls; a negative length from the prefix fails at once.
        /// </summary>
        private ArraySegment<byte> ReadBytes(int messageLength, NetworkStream stream)
        {
            if (messageLength < 0)
                throw new ArgumentOutOfRangeException(nameof(messageLength), messageLength, "Received message length is negative.");

            // No buffer is allocated until the first data is available, and the loop polls every
            // 50 ms.
            while (!stream.CanRead || !stream.DataAvailable)
            {
                CheckIfTcpClientIsConnected();
                Thread.Sleep(50);
            }

            // the buffer grows with the data actually received, up to the announced length
            byte[] data = new byte[Math.Min(messageLength, RECEIVE_CHUNK_SIZE)];
            int readBytes = 0;
            while (readBytes < messageLength)
            {
                CheckIfTcpClientIsConnected();
                if (!stream.CanRead || !stream.DataAvailable)
                {
                    Thread.Sleep(50);
                    continue;
                }

                // The buffer doubles when full but never beyond messageLength: for 20000 bytes it
                // goes 8192, 16384, then 20000, and the long cast keeps the doubling from
                // overflowing int.
                if (readBytes == data.Length)
                {
                    Array.Resize(ref data, (int)Math.Min(messageLength, (long)data.Length * 2));
                }
                
                // Each read asks at most for the space left, and the buffer never exceeds
                // messageLength, so bytes of any following message stay in the stream.
                readBytes += stream.Read(data, readBytes, data.Length - readBytes);
            }

            // When the loop ends, the array length equals messageLength, so the segment covers
            // exactly the message.
            return new ArraySegment<byte>(data);
        }


        private void ClearPendingConnection()
        {
            if (_tempConnection == null) return;
            _tempConnection.ClearPendingInfo();
        }

        public override void Reset()
        {
            // Pending info is closed and cleared first, then the temporary connection itself is
            // closed and dropped before the base class resets.
            if (HasTemporaryConnection)
            {
                if (HasPendingConnection)
                {
                    ClosePendingConnection();
                    ClearPendingConnection();
                }
                Service.CloseConnection(_tempConnection);
                _tempConnection = null;
            }
            base.Reset();
        }
    }
}

namespace CalriNia.Services.MultiUser
{
    using System.Linq;
    using System.Net.Sockets;
    using Cysharp.Threading.Tasks;
    using CalriNia.VeldeLin.Definitions.Serialization;
    using CalriNia.Services.MultiUser.Modules;
    using CalriNia.Services.MultiUser.Modules.Threading;
    using CalriNia.Services.MultiUser.SubServices;
    using CalriNia.Services.MultiUser.SubServices.SessionHandler;

    /// <summary>
    /// Connection between two hosts over TCP
    /// Communication over TCP is implemented in an event-driven manner, meaning that
    /// TCP commands are encapsulated into a <see cref="BaseOutCommand"/> associated with a specific <see cref="BaseSubService"/>
    /// and sent via TCP immediately when <see cref="BaseOutCommand.Send"/> is called.
    /// On the receiving side, a command is identified by its sub-service and command and causes the appropriate lambda to be executed
    /// </summary>
    public class NetworkConnection
    {
        private readonly MultiUserService _service;
        private VeldeLin.Definitions.Serialization.BinarySerializationProvider _serializationProvider;

        /// <summary>
        /// TCP Client connected to the remote host
        /// </summary>
        public readonly TcpClient TcpClient;

        /// <summary>
        /// Set while a joining client's request is still open. ClearPendingInfo also unlinks the
        /// info from this connection.
        /// </summary>
        public ConnectionInfo PendingConnectionInfo;

        /// <summary>
        /// Event triggered when connection fails
        /// </summary>
        public event System.Action<LocalSocketError, NetworkConnection> Disconnected;

        public MultiUserService Service => _service;

        /// <summary>
        /// Network stream available after connection is established
        /// </summary>
        public NetworkStream TcpStream { get; }

        /// <summary>
        /// Whether connection can still be established
        /// </summary>
        public bool HasPendingConnection => PendingConnectionInfo != null;

        /// <summary>
        /// Remote end point available after connection is established
        /// </summary>
        public System.Net.IPEndPoint RemoteEndPoint { get; private set; }

        /// <summary>
        /// Id of connection only available after connection is established
        /// </summary>
        public int ConnectionId { get; private set; }

        /// <summary>
        /// Persistent connections are connections to a client that has joined the session
        /// </summary>
        public bool IsPersistentConnection => ConnectionId > 0;

        /// <summary>
        /// Temporary connections are connections from a client that has requested, but not joined the session
        /// </summary>
        public bool IsTemporaryConnection => !IsPersistentConnection;

        /// <summary>
        /// Resolved from the service on first use instead of in the constructor.
        /// </summary>
        private BinarySerializationProvider SerializationProvider
        {
            get
            {
                if (_serializationProvider == null)
                {
                    _serializationProvider = _service.GetSerializationProvider();
                }
                return _serializationProvider;
            }
        }

        private NetworkConnectionRegistry _networkConnectionRegistry => _service.NetworkConnectionRegistry;

        private LocalSessionHandler _localSessionHandler => _service.LocalSubServices.SessionHandler as LocalSessionHandler;

        public SerializedIpAddress IpAddress { get; }

        /// <summary>
        /// Shared counter that gives temporary connections the ids -1, -2, and so on. They never
        /// meet the positive ids of persistent connections, because IsPersistentConnection means
        /// ConnectionId &gt; 0.
        /// </summary>
        private static int _temporaryConnectionIndex = -1;
        private LocalTcpReceiver _persistentTcpHandler;

        private ManagedTcpTransmissionClient _temporaryHandler;

        /// <summary>
        /// Collects unreliable commands into one UDP datagram of at most 1480 bytes.
        /// </summary>
        public ByteBuffer UdpMessage = new ByteBuffer(1480);

        /// <summary>
        /// Constructor for temporary connection.
        /// Temporary initialized with negative connection id
        /// </summary>
        /// <param name="service"></param>
        /// <param name="temporaryHandler"></param>
        public NetworkConnection(MultiUserService service, ManagedTcpTransmissionClient temporaryHandler)
        {
            _service = service;
            _temporaryHandler = temporaryHandler;
            var tcpClient = temporaryHandler.TcpClient;
            TcpClient = tcpClient;
            TcpStream = tcpClient.GetStream();
            // Post-decrement: the first temporary connection gets -1 and the next gets -2.
            ConnectionId = _temporaryConnectionIndex--;

            var remoteEndPoint = (System.Net.IPEndPoint)TcpClient.Client.RemoteEndPoint;
            IpAddress = new SerializedIpAddress(remoteEndPoint);
        }

        public void ClearPendingInfo()
        {
            if (PendingConnectionInfo == null)
            {
                return;
            }
            PendingConnectionInfo.Connection = null;
            PendingConnectionInfo = null;
        }

        /// <summary>
        /// Turns a temporary connection into a persistent one
        /// </summary>
        /// <param name="persistentTcpReceiver"></param>
        /// <param name="remoteConnectionPort"></param>
        public void ToPersistentConnection(LocalTcpReceiver persistentTcpReceiver, int remoteConnectionPort)
        {
            // The new positive id is taken from the registry's LastConnectionId.
            var connectionId = _networkConnectionRegistry.LastConnectionId;
            var debugLog = "Making temporary connection a persistent one. " +
                           $"New id:{connectionId}, Port:{remoteConnectionPort}";
            _service.DebugLog(debugLog);

            // Removed from the temporary set while it still has its negative id, then added back
            // as persistent under the new id.
            _networkConnectionRegistry.RemoveTemporaryConnection(this);
            ConnectionId = connectionId;
            _persistentTcpHandler = persistentTcpReceiver;

            // Keeps the peer's address but replaces the port with the one the peer reported for
            // persistent traffic.
            // A copy: .NET's socket hands out its own cached end point (Mono's a new one), which must keep the real port.
            // .NET's parameterless TcpClient is dual-mode (its peer address comes IPv4-mapped); the UDP socket is IPv4.
            var remoteAddress = ((System.Net.IPEndPoint)TcpClient.Client.RemoteEndPoint).Address;
            var remoteEndPoint = new System.Net.IPEndPoint(remoteAddress.IsIPv4MappedToIPv6 ? remoteAddress.MapToIPv4() : remoteAddress, 0);
            remoteEndPoint.Port = remoteConnectionPort;
            RemoteEndPoint = remoteEndPoint;

            _networkConnectionRegistry.AddPersistentConnection(this);
            // When the persistent receiver drops, the user's departure is reported to UserSync.
            _persistentTcpHandler.Disconnected += PersistentTcpHandler_Disconnected;
            // Dropping the temporary handler means Close will not stop it. The TcpClient and
            // stream stay in use.
            _temporaryHandler = null;
        }

        private async void PersistentTcpHandler_Disconnected(FailedArgs obj)
        {
            // Closed meanwhile on another thread (the close reports the departure): an exception here would end the process on .NET.
            if (_persistentTcpHandler == null) return;
            // Unsubscribes so the departure is reported only once.
            _persistentTcpHandler.Disconnected -= PersistentTcpHandler_Disconnected;

            _service.DebugLog("Connection: we are disconnected...");
            await _service.LocalSubServices.UserSync.UpdateUserLeftSession(ConnectionId);
        }

        public void Close()
        {
            if (RemoteEndPoint != null)
            {
                var debugLog = $"Connection to {RemoteEndPoint} closed!";
                _service.DebugLog(debugLog);
            }

            // Tears down whichever handler is attached, either the temporary one with its thread
            // or the persistent receiver, and then disposes the client.
            if (_temporaryHandler != null)
            {
                _temporaryHandler.Stop();
                if (_temporaryHandler.Thread != null)
                {
                    // .NET (unlike Unity's Mono) cannot abort a thread: the stopped handler's thread ends when the client closes.
                    try { _temporaryHandler.Thread?.Abort(); } catch (System.PlatformNotSupportedException) { }
                }
                _temporaryHandler = null;
            }

            _persistentTcpHandler?.Stop();
            _persistentTcpHandler = null;

            TcpClient?.Dispose();
        }

        /// <summary>
        /// Invokes <see cref="Disconnected" />
        /// </summary>
        /// <param name="reason"> Reason for the disconnection <see cref="LocalSocketError" /></param>
        public void OnDisconnected(LocalSocketError reason)
        {
            Disconnected?.Invoke(reason, this);
        }

        /// <summary>
        /// Adds an unreliable command, e.g. sends an UDP package
        /// </summary>
        /// <param name="unreliableCommand">The <see cref="BaseOutCommand"/> which will be sent as an udp package which contains all parameters necessary for execution on the client</param>
        public async UniTask AddCommand(BaseOutCommand unreliableCommand)
        {
            // Datagram layout: the sender's LocalConnectionId, then for each command an int length
            // followed by the command bytes. If the next command and its length prefix would pass
            // 1480 bytes, the current buffer is sent and a new one started. For example, offset
            // 1400 plus a 4-byte int plus 100 command bytes gives 1504, which flushes. This method
            // sends only on overflow, so the rest stays in UdpMessage.
            if (UdpMessage.Offset + SerializationProvider.SizeofINT + unreliableCommand.Bytes.Offset
                > 1480)
            {
                await _localSessionHandler.SendUdpPackage(UdpMessage, RemoteEndPoint);
                UdpMessage = new ByteBuffer(1480);
            }

            // Only an empty buffer gets the sender id, so each datagram starts with it exactly
            // once.
            if (UdpMessage.Offset == 0)
            {
                var selfIdBytes = SerializationProvider.ToBytes(_service.LocalConnectionId);
                UdpMessage.Insert(selfIdBytes);
            }

            var lengthBytes = SerializationProvider.ToBytes(unreliableCommand.Bytes.Offset);
            UdpMessage.Insert(lengthBytes);
            UdpMessage.Insert(unreliableCommand.Bytes.Array, unreliableCommand.Bytes.Offset, 0);
        }

        public override string ToString()
        {
            return $"Id:{ConnectionId}, IsPersistent:{IsPersistentConnection}";
        }
    }
}

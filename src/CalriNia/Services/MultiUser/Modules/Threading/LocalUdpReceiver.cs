/*
 * Listens for UDP datagrams on ServerPort and turns each one from a registered client into a
 * command that gets decoded. Start binds the socket and starts a BeginReceive chain. Each
 * ReceiveCommand callback reads one datagram and re-arms the listener. ParseReceivedCommand reads
 * a leading sender id and checks it against the NetworkConnectionRegistry. It also checks that the
 * datagram came from the host registered for that id before decoding. The same bound socket is
 * used by SendUdpPackage, so replies leave from ServerPort. Stop closes the socket, which ends the
 * receive chain.
 */
using System;
using System.Net;
using System.Net.Sockets;
using Cysharp.Threading.Tasks;
using CalriNia.VeldeLin.Core.Application;
using CalriNia.VeldeLin.Definitions.Serialization;
using JetBrains.Annotations;
using Sirenix.Utilities;

namespace CalriNia.Services.MultiUser.Modules.Threading
{
    public class LocalUdpReceiver
    {
        protected MultiUserService Service;

        protected NetworkConnectionRegistry NetworkConnectionRegistry => Service.NetworkConnectionRegistry;

        /// <summary>
        /// The serializer is fetched from the service on first use and cached after that.
        /// </summary>
        protected BinarySerializationProvider SerializationProvider
        {
            get
            {
                if (_serializer == null)
                {
                    _serializer = Service.GetSerializationProvider();
                }

                return _serializer;
            }
        }

        public int ServerPort;
        public string Name => "LocalUdpReceiver";

        private UdpClient _udpClient;
        private IPEndPoint _endPoint;
        private int _numConnectionTrials;
        private BinarySerializationProvider _serializer;

        public LocalUdpReceiver(MultiUserService service)
        {
            Service = service;
        }

        public bool Start()
        {
            // If binding fails, the failure is logged, no receive is started, and Start returns
            // false.
            if (!CreateReceiverUdpClient())
            {
                var error = $"{Name}: Starting udp receiver failed";
                Service.DebugLogWarning(error);
                return false;
            }

            var debugLog = $"{Name}: Udp receiver started. Listening...";
            Service.DebugLog(debugLog);
            StartListening();
            return true;
        }

        private void StartListening()
        {
            try
            {
                _udpClient.BeginReceive(ReceiveCommand, new object());
            }
            catch (Exception e)
            {
                Service.DebugLog($"{Name}: Failed begin receiving. {e}");
            }
        }

        /// <summary>
        /// Any error while closing is swallowed. Setting the client to null makes a late callback
        /// return early, and a callback already inside EndReceive gets an ObjectDisposedException
        /// and does not re-arm.
        /// </summary>
        public void Stop()
        {
            try
            {
                _udpClient?.Close();
                _udpClient?.Dispose();
                _udpClient = null;
            }
            catch
            {
            }
        }

        private bool CreateReceiverUdpClient()
        {
            try
            {
                // Binds to every local interface on ServerPort.
                _endPoint = new IPEndPoint(IPAddress.Any, ServerPort);
                _udpClient = new UdpClient();
                var socket = _udpClient.Client;
                // ReuseAddress has to be set before Bind to take effect; it lets another socket
                // share the same port.
                socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
                socket.Bind(_endPoint);
            }
            catch (Exception)
            {
                var errorLog = $"Failed to create Udp broadcast client, port: {ServerPort}";
                Service.DebugLog(errorLog);
                return false;
            }

            return true;
        }

        public async UniTask SendUdpPackage(ByteBuffer udpMessage, IPEndPoint remoteEndPoint)
        {
            // Sends Offset bytes of the buffer, so only the written part of the message goes out.
            await _udpClient.SendAsync(udpMessage.Array, udpMessage.Offset, remoteEndPoint);
        }

        private void ReceiveCommand(IAsyncResult ar)
        {
            try
            {
                if (_udpClient == null)
                {
                    return;
                }

                var bytes = new byte[0];
                try
                {
                    // EndReceive overwrites _endPoint with the sender's address.
                    // ParseReceivedCommand then uses it to check the sender and to write logs.
                    bytes = _udpClient?.EndReceive(ar, ref _endPoint);
                }
                catch (ObjectDisposedException)
                {
                    CalnoDex.DebugLogWarning("Udp client disposed. We do not receive udp messages !", this);
                    return;
                }
                catch (SocketException e)
                {
                    // A socket error is logged and listening is re-armed, so one failed receive
                    // does not stop later ones.
                    CalnoDex.DebugLogWarning($"Socket Exception error code: {e.SocketErrorCode}. {e}",
                        this);
                    StartListening();
                    return;
                }

                // An empty datagram is logged and skipped, and listening resumes.
                if (bytes == null || bytes.Length == 0)
                {
                    CalnoDex.DebugLog($"Received empty broadcast message.", this);
                    StartListening();
                    return;
                }

                var receivedCommandBytes = new ArraySegment<byte>(bytes);
                try
                {
                    ParseReceivedCommand(receivedCommandBytes);
                }
                finally
                {
                    // The receive is re-armed only after parsing, so datagrams are handled strictly
                    // one after another, and also when parsing throws.
                    StartListening();
                }
            }
            catch (Exception e)
            {
                // Exceptions outside the inner handlers are only logged. A failure that happens
                // before the listener is re-armed leaves no receive pending.
                Service.DebugLogWarning($"{Name}: {e}");
            }
        }

        private bool ParseReceivedCommand(ArraySegment<byte> receivedCommandBytes)
        {
            if (receivedCommandBytes.IsNullOrEmpty())
                return false;

            // The datagram must start with the sender's int id. The segment is passed by reference
            // and then used as the command's bytes.
            var senderId = SerializationProvider.ReadInt(ref receivedCommandBytes);

            if (!NetworkConnectionRegistry.TryGetPersistentConnectionById(senderId, out var receiverConnection))
            {
                CalnoDex.DebugLogWarning("Received Udp data from not connected client " +
                                                     $"{_endPoint}, Id not registered: {senderId}", this);
                return false;
            }

            // The id alone is not enough: the datagram's source address must also match the one
            // registered for that connection. Ports are not compared.
            if (!IsSameHost(_endPoint, receiverConnection.RemoteEndPoint))
            {
                CalnoDex.DebugLogWarning($"Received Udp data from {_endPoint} with Id {senderId}, " +
                                        $"which does not match the registered endpoint of that connection.", this);
                return false;
            }

            // parse command
            var command = new BaseInCommand(Service) {
                SenderId = receiverConnection.ConnectionId, Bytes = receivedCommandBytes
            };
            // execute command
            if (!NetworkConnectionRegistry.CheckIfPersistentIdExists(command.SenderId))
            {
                var errorMessage = $"Received udp package from {command.SenderId} but " +
                                   $"this is no persistent connection!";
                Service.DebugLogError(errorMessage);
                return false;
            }

            command.DecodeCommandBundle();
            return true;
        }

        private static bool IsSameHost(IPEndPoint source, IPEndPoint expected)
        {
            // A missing endpoint or address counts as a mismatch.
            if (source?.Address == null || expected?.Address == null)
            {
                return false;
            }

            // An IPv4 address that arrives in IPv6-mapped form is converted back to plain IPv4.
            // Otherwise a dual-stack socket would fail to match the IPv4 address registered for
            // the same host.
            var sourceAddress = source.Address.IsIPv4MappedToIPv6 ? source.Address.MapToIPv4() : source.Address;
            var expectedAddress = expected.Address.IsIPv4MappedToIPv6 ? expected.Address.MapToIPv4() : expected.Address;
            return sourceAddress.Equals(expectedAddress);
        }
    }
}

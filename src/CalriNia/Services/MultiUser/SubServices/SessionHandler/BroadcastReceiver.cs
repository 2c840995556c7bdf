/*
 * Listens for UDP session broadcasts on BroadCastPort and raises BroadcastReceived with each
 * message decoded as SessionBroadcastInfo. Start binds a client and begins an asynchronous
 * receive. Each completed receive starts the next one, so listening goes on until Stop closes the
 * client and the pending receive ends in ObjectDisposedException. BroadCastPort must be set before
 * Start, because it is read only when the client is created.
 */
using System;
using System.Net;
using System.Net.Sockets;
using CalriNia.VeldeLin.Definitions.Serialization;
using UnityEngine;

namespace CalriNia.Services.MultiUser.SubServices.SessionHandler
{
    public class BroadCastMessage
    {
        public SessionBroadcastInfo BroadcastInfo;
        public UdpClient Sender;
        public byte[] Bytes;
        public int Length;
    }

    public class BroadcastReceiver
    {
        /// <summary>
        /// Raised on the thread that completes the receive, not on the main thread.
        /// </summary>
        public event Action<SessionBroadcastInfo> BroadcastReceived = _ => { };
        public int BroadCastPort;
        private UdpClient _udp;
        private IPEndPoint _broadCastEndPoint;
        private BroadcastStats _broadCastStats;

        protected readonly MultiUserService Service;

        private BinarySerializationProvider _serializer;
        private BinarySerializationProvider SerializationProvider
        {
            get
            {
                if (_serializer == null)
                    _serializer = Service.GetSerializationProvider();

                return _serializer;
            }
        }

        public string Name => "Broadcast Receiver";

        #region Constructors

        public BroadcastReceiver(MultiUserService service)
        {
            Service = service;
        }

        /// <summary>
        /// The finalizer closes the client when Stop was never called.
        /// </summary>
        ~BroadcastReceiver()
        {
            DestroyReceivingUdpClient();
        }

        #endregion Constructors

        private void DestroyReceivingUdpClient()
        {
            try
            {
                _udp?.Close();
            }
            catch (Exception ex)
            {
                string logMessage = $"Broadcast Receiver: Tried to dispose udp client. {ex}";
                Service.DebugLogWarning(logMessage);
            }
        }

        public void Start()
        {
            if (!CreateClient())
            {
                string errorMessage = $"{Name}: Starting broadcast receiver failed";
                Service.DebugLogWarning(errorMessage);
                return;
            }

            StartListening();
        }

        public void Stop()
        {
            try
            {
                _udp?.Close();
            }
            catch
            {
                //We do not believe this will be an issue; As per
                //https://www.reddit.com/r/Unity3D/comments/8oo4ci/thread_abort_exception_when_closing_udpclient/
                //We should not see any exceptions, but at least don't throw them right away, in case we do somethnig wrong in the future.
            }
        }

        private void StartListening()
        {
            try
            {
                // If starting a receive throws, the exception is discarded and no receive stays
                // pending.
                _udp.BeginReceive(Receive, new object());
            }
            catch (Exception)
            {
            }
        }

        private void Receive(IAsyncResult ar)
        {
            try
            {
                if (_udp == null)
                    return;

                // EndReceive fills _broadCastEndPoint with the sender's address and port.
                var receivedData = _udp.EndReceive(ar, ref _broadCastEndPoint);
                // An empty datagram is logged and skipped, and listening resumes.
                if (receivedData.Length == 0)
                {
                    string warningMessage = $"{Name}: Received empty broadcast message.";
                    Service.DebugLog(warningMessage);
                    StartListening();

                    return;
                }

                ParseBroadCastData(receivedData);

                StartListening();
            }
            catch (ObjectDisposedException)
            {
                Service.DebugLogWarning($"{Name}: Udp client disposed. We do not receive broadcast messages !");
            }
            catch (Exception ex)
            {
                Service.DebugLogWarning($"{Name}: Exception while receiving broadcast message. {ex}");
                // Any other error, including a payload that fails to decode, is logged and
                // listening resumes, so one bad packet doesn't end the loop.
                StartListening();
            }
        }

        #region Client Management

        /// <summary>
        /// Return false if initialization failed
        /// </summary>
        private bool CreateClient()
        {
            try
            {
                // IPAddress.Any accepts datagrams arriving on every local interface.
                _broadCastEndPoint = new IPEndPoint(IPAddress.Any, BroadCastPort);
                _udp = new UdpClient();
                // ReuseAddress must be set before Bind to take effect; it lets other sockets bind
                // the same broadcast port.
                _udp.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
                _udp.Client.Bind(_broadCastEndPoint);
            }
            catch (Exception)
            {
                string logMessage = $"Failed to create Udp broadcast client, port: {BroadCastPort}";
                Service.DebugLog(logMessage);
                return false;
            }

            return true;
        }

        #endregion Client Management

        #region Broadcast Parsing

        private void ParseBroadCastData(byte[] receivedData)
        {
            if (_broadCastStats == null)
                _broadCastStats = new BroadcastStats(Service);

            var data = new ArraySegment<byte>(receivedData);
            // If no provider is available, message is null and handlers receive null.
            var message = SerializationProvider?.ReadSynchronizable<SessionBroadcastInfo>(ref data);
            OnBroadcastReceived(message);
        }

        private void OnBroadcastReceived(SessionBroadcastInfo broadcastMessage)
        {
            BroadcastReceived?.Invoke(broadcastMessage);
        }

        #endregion Broadcast Parsing
    }
}

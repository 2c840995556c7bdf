/*
 * Advertises the local session by UDP broadcast every two seconds. Start gets one UdpClient per
 * local address from a NetworkAddressExplorer, passes those addresses to the model and to
 * IpAddressListChanged, and serializes one SessionBroadcastInfo per client into a cached buffer.
 * The timer then calls Send, which writes every cached buffer to the configured broadcast endpoint
 * and raises BroadCastSent. Stop disposes the timer, closes the clients and clears the explorer.
 * SessionId is read only while Start builds the messages, so it must be set before Start.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Timers;
using CalriNia.VeldeLin.Definitions.Serialization;
using Timer = System.Timers.Timer;

namespace CalriNia.Services.MultiUser.SubServices.SessionHandler
{
    public class BroadcastSender
    {
        /// <summary>
        /// Copied into each SessionBroadcastInfo when Start builds the messages; a later change is
        /// not broadcast until Start runs again.
        /// </summary>
        public string SessionId;

        public int BroadcastPort => _service.LocalBroadCastPort;

        /// <summary>
        /// Built once in the constructor from LocalConfig and the service's broadcast port, so a
        /// later config change does not reach this instance.
        /// </summary>
        private readonly IPEndPoint _broadCastEndPoint;
        /// <summary>
        /// One entry per explorer UdpClient, holding bytes serialized once and resent on every
        /// tick; rebuilt by each Start.
        /// </summary>
        private readonly List<BroadCastMessage> _broadCastMessages = new List<BroadCastMessage>();
        private readonly MultiUserService _service;

        private BinarySerializationProvider _serializer;
        private NetworkAddressExplorer _ipExplorer;
        private Timer _sendTimer;
        /// <summary>
        /// Set for the length of a Send, so a timer tick that arrives while a send is running
        /// returns at once instead of sending the buffers twice.
        /// </summary>
        private bool _isSending;

        /// <summary>
        /// Both events start with a no-op handler, so invoking them never finds a null delegate.
        /// </summary>
        public event Action<List<SerializedIpAddress>> IpAddressListChanged = _ => { };
        public event Action BroadCastSent = () => { };

        protected MultiUserModel MultiUserModel => _service.MultiUserModel;

        /// <summary>
        /// Fetched from the service on first use and cached for every later message.
        /// </summary>
        protected BinarySerializationProvider SerializationProvider
        {
            get
            {
                if (_serializer != null) { return _serializer; }
                _serializer = _service.GetSerializationProvider();
                return _serializer;
            }
        }

        public string Name => "Broadcast Sender";

        public BroadcastSender(MultiUserService service)
        {
            _service = service;
            // IPAddress.Parse throws if BroadCastAddress is not an IP literal, so the constructor
            // fails.
            _broadCastEndPoint = new IPEndPoint(IPAddress.Parse(_service.LocalConfig.BroadCastAddress), BroadcastPort);
        }

        /// <summary>
        /// Finalizer that detaches and disposes a timer still left when Stop was never called.
        /// </summary>
        ~BroadcastSender()
        {
            if (_sendTimer != null)
            {
                _sendTimer.Elapsed -= SendTimer_Elapsed;
                _sendTimer.Stop();
                _sendTimer.Dispose();
            }
            _sendTimer = null;
        }

        private void SendTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            Send();
        }

        /// <summary>
        /// Start sending broadcasts.
        /// </summary>
        public void Start()
        {
            // Get UDP clients for each IP4 address
            // Compose the broadcast messages and add these to a list
            if (_ipExplorer != null)
            {
                // A repeated Start discards the previous explorer, so the senders always come from
                // the current interfaces.
                _ipExplorer.Clear();
                _ipExplorer = null;
            }
            _ipExplorer = new NetworkAddressExplorer(_service);
            var ipAddresses = _ipExplorer.CollectBroadcastSenders();
            // The model is updated before the event is raised, so listeners read the new addresses
            // from the model too.
            MultiUserModel.UpdateLocalIpAddresses(ipAddresses);
            OnLocalIpAddressesUpdated(ipAddresses);

            // Must follow CollectBroadcastSenders, because each message reads the local endpoint
            // of a sender the explorer has just created.
            CreateBroadCastMessages();

            // Start the timer to send broadcasts till we stop
            if (_sendTimer != null)
            {
                // Unhooks and disposes any earlier timer, so a second Start never leaves two
                // timers calling Send.
                _sendTimer.Elapsed -= SendTimer_Elapsed;
                _sendTimer.Stop();
                _sendTimer.Dispose();
                _sendTimer = null;
            }
            // A System.Timers.Timer raises Elapsed on a thread-pool thread every 2000 ms and keeps
            // repeating until Stop, so Send runs off the caller's thread.
            _sendTimer = new Timer
            {
                Interval = 2000
            };
            _sendTimer.Elapsed += SendTimer_Elapsed;
            _sendTimer.Start();
        }

        private void CreateBroadCastMessages()
        {
            _broadCastMessages.Clear();
            foreach (var udpClient in _ipExplorer.BroadcastSenders)
            {
                var broadCastInfo = CreateBroadCastMessage(udpClient);
                byte[] buffer = broadCastInfo.ToBytes(SerializationProvider);
                var broadCastMessage = new BroadCastMessage { Sender = udpClient, BroadcastInfo = broadCastInfo, Bytes = buffer, Length = buffer.Length };
                _broadCastMessages.Add(broadCastMessage);
            }
        }

        private SessionBroadcastInfo CreateBroadCastMessage(UdpClient sender)
        {
            var localEndPoint = (IPEndPoint)sender.Client.LocalEndPoint;
            var serverPort = _service.LocalServerPort;
            var address = new SerializedIpAddress(localEndPoint) { Port = serverPort };
            var appVersion = _service.AppVersion;
            var username = _service.DisplayName;

            return new SessionBroadcastInfo(appVersion, SessionId, username, address);
        }

        public void Stop()
        {
            // The timer is stopped first, so no tick sends on clients that are being closed.
            _sendTimer.Elapsed -= SendTimer_Elapsed;
            _sendTimer.Stop();
            _sendTimer.Dispose();
            _sendTimer = null;

            for (var i = 0; i < _broadCastMessages.Count; i++)
            {
                // Each client is detached from its entry before it is closed. An exception from
                // one client is swallowed, so the remaining clients and the explorer are still
                // released.
                try
                {
                    var sender = _broadCastMessages[i].Sender;
                    _broadCastMessages[i].Sender = null;
                    sender?.Close();
                    sender?.Dispose();
                }
                catch (Exception) { }
            }
            try
            {
                if (_ipExplorer != null)
                {
                    _ipExplorer.Clear();
                    _ipExplorer = null;
                }
            }
            catch (Exception) { }
        }

        #region Broadcasting

        private void Send()
        {
            if (_isSending) { return; }
            _isSending = true;
            try
            {
                // Each message goes through its own client to the same broadcast endpoint, so one
                // tick sends one advertisement per local address.
                foreach (var broadCast in _broadCastMessages)
                {
                    broadCast.Sender.Send(broadCast.Bytes, broadCast.Length, _broadCastEndPoint);
                }
            }
            finally
            {
                // Clears the guard even when a send throws, so later ticks are not blocked.
                // BroadCastSent is raised only after every send has completed.
                _isSending = false;
            }
            OnBroadCastSent();
        }
        #endregion

        private void OnBroadCastSent()
        {
            BroadCastSent?.Invoke();
        }

        private void OnLocalIpAddressesUpdated(List<SerializedIpAddress> ipAddresses)
        {
            IpAddressListChanged?.Invoke(ipAddresses);
        }
    }
}

// Stand-in for Unity.Netcode.Transports.UTP.UnityTransport (Netcode for GameObjects): carries Netcode's messages between
// processes over TCP on the address and port of ConnectionData (each message framed by its length). The server listens on
// ListenEndPoint and numbers its connections 1, 2, ...; a client connects to ServerEndPoint. Sockets are read on their own
// threads; the NetworkManager polls the events on the main thread.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;

namespace Unity.Netcode.Transports.UTP
{
    public partial class UnityTransport : NetworkTransport
    {
        [Serializable]
        public struct ConnectionAddressData
        {
            public string Address;
            public ushort Port;
            public string ServerListenAddress;

            public string ListenEndPoint => $"{(string.IsNullOrEmpty(ServerListenAddress) ? Address : ServerListenAddress)}:{Port}";

            public string ServerEndPoint => $"{Address}:{Port}";
        }

        public ConnectionAddressData ConnectionData = new ConnectionAddressData { Address = "127.0.0.1", Port = 7777 };

        /// <summary>
        /// These settings and the two flags below are stored but never read, so no heartbeat,
        /// timeout, connect retry, queue or payload limit, WebSocket or encryption applies, unlike
        /// Unity Transport.
        /// </summary>
        public int HeartbeatTimeoutMS = 500;

        public int ConnectTimeoutMS = 1000;

        public int MaxConnectAttempts = 60;

        public int DisconnectTimeoutMS = 30000;

        public int MaxPacketQueueSize = 128;

        public int MaxPayloadSize = 6144;

        public bool UseWebSockets;

        public bool UseEncryption;

        private readonly ConcurrentQueue<(NetworkEvent type, ulong clientId, byte[] payload)> m_Events = new ConcurrentQueue<(NetworkEvent, ulong, byte[])>();
        private readonly Dictionary<ulong, Socket> m_Connections = new Dictionary<ulong, Socket>();
        private TcpListener m_Listener;
        private long m_NextClientId;

        public override ulong ServerClientId => 0;

        public void SetConnectionData(string ipv4Address, ushort port, string listenAddress = null)
        {
            ConnectionData = new ConnectionAddressData { Address = ipv4Address, Port = port, ServerListenAddress = listenAddress ?? ipv4Address };
        }

        public override void Initialize(NetworkManager networkManager = null)
        {
            m_Events.Clear();
            m_NextClientId = 0;
        }

        /// <summary>Connects to ServerEndPoint in the background: a Connect event when it is up, a Disconnect event when it fails.</summary>
        public override bool StartClient()
        {
            if (!IPAddress.TryParse(ConnectionData.Address, out var address))
            {
                Debug.LogError($"[UnityTransport] Invalid server address {ConnectionData.Address}.");
                return false;
            }
            var socket = new Socket(address.AddressFamily, SocketType.Stream, ProtocolType.Tcp) { NoDelay = true };
            lock (m_Connections)
                m_Connections[ServerClientId] = socket;
            var endPoint = new IPEndPoint(address, ConnectionData.Port);
            new Thread(() =>
            {
                try
                {
                    socket.Connect(endPoint);
                }
                catch (Exception e) when (e is SocketException || e is ObjectDisposedException)
                {
                    lock (m_Connections)
                        m_Connections.Remove(ServerClientId);
                    socket.Dispose();
                    m_Events.Enqueue((NetworkEvent.Disconnect, ServerClientId, null));
                    return;
                }
                m_Events.Enqueue((NetworkEvent.Connect, ServerClientId, null));
                Receive(ServerClientId, socket);
            }) { IsBackground = true, Name = "UnityTransport client" }.Start();
            return true;
        }

        /// <summary>Listens on ListenEndPoint; false when the address is taken or invalid.</summary>
        public override bool StartServer()
        {
            var listen = string.IsNullOrEmpty(ConnectionData.ServerListenAddress) ? ConnectionData.Address : ConnectionData.ServerListenAddress;
            if (!IPAddress.TryParse(listen, out var address))
            {
                Debug.LogError($"[UnityTransport] Invalid listen address {listen}.");
                return false;
            }
            try
            {
                m_Listener = new TcpListener(address, ConnectionData.Port);
                m_Listener.Start();
            }
            catch (SocketException e)
            {
                Debug.LogError($"[UnityTransport] Server failed to bind to {ConnectionData.ListenEndPoint}: {e.Message}");
                m_Listener = null;
                return false;
            }
            var listener = m_Listener;
            new Thread(() =>
            {
                while (true)
                {
                    Socket socket;
                    try
                    {
                        socket = listener.AcceptSocket();
                    }
                    catch (Exception e) when (e is SocketException || e is ObjectDisposedException || e is InvalidOperationException)
                    {
                        return;
                    }
                    socket.NoDelay = true;
                    var clientId = (ulong)Interlocked.Increment(ref m_NextClientId);
                    lock (m_Connections)
                        m_Connections[clientId] = socket;
                    m_Events.Enqueue((NetworkEvent.Connect, clientId, null));
                    new Thread(() => Receive(clientId, socket)) { IsBackground = true, Name = $"UnityTransport connection {clientId}" }.Start();
                }
            }) { IsBackground = true, Name = "UnityTransport server" }.Start();
            return true;
        }

        /// <summary>Reads length-framed messages until the peer closes the connection, then reports a Disconnect.</summary>
        private void Receive(ulong clientId, Socket socket)
        {
            try
            {
                using var stream = new NetworkStream(socket, false);
                var header = new byte[4];
                while (true)
                {
                    if (!ReadExactly(stream, header))
                        break;
                    var payload = new byte[BitConverter.ToInt32(header, 0)];
                    if (!ReadExactly(stream, payload))
                        break;
                    m_Events.Enqueue((NetworkEvent.Data, clientId, payload));
                }
            }
            catch (Exception e) when (e is IOException || e is SocketException || e is ObjectDisposedException)
            {
            }
            bool known;
            lock (m_Connections)
                known = m_Connections.TryGetValue(clientId, out var current) && current == socket && m_Connections.Remove(clientId);
            socket.Dispose();
            if (known)
                m_Events.Enqueue((NetworkEvent.Disconnect, clientId, null));
        }

        private static bool ReadExactly(Stream stream, byte[] buffer)
        {
            var read = 0;
            while (read < buffer.Length)
            {
                var count = stream.Read(buffer, read, buffer.Length - read);
                if (count == 0)
                    return false;
                read += count;
            }
            return true;
        }

        /// <summary>
        /// networkDelivery is ignored, so every message goes over the one TCP stream, reliable and
        /// in order, unlike Unity Transport's per-delivery pipelines.
        /// </summary>
        public override void Send(ulong clientId, ArraySegment<byte> payload, NetworkDelivery networkDelivery)
        {
            Socket socket;
            lock (m_Connections)
                m_Connections.TryGetValue(clientId, out socket);
            if (socket == null)
                return;
            var frame = new byte[payload.Count + 4];
            BitConverter.GetBytes(payload.Count).CopyTo(frame, 0);
            payload.CopyTo(frame, 4);
            try
            {
                lock (socket)
                    socket.Send(frame);
            }
            catch (Exception e) when (e is SocketException || e is ObjectDisposedException)
            {
                // The reading thread reports the lost connection.
            }
        }

        /// <summary>
        /// Events reach Netcode only through this poll, whereas Unity Transport raises them from
        /// its own update and its PollEvent returns Nothing.
        /// </summary>
        public override NetworkEvent PollEvent(out ulong clientId, out ArraySegment<byte> payload, out float receiveTime)
        {
            receiveTime = Time.realtimeSinceStartup;
            if (!m_Events.TryDequeue(out var next))
            {
                clientId = 0;
                payload = default;
                return NetworkEvent.Nothing;
            }
            clientId = next.clientId;
            payload = next.payload == null ? default : new ArraySegment<byte>(next.payload);
            InvokeOnTransportEvent(next.type, clientId, payload, receiveTime);
            return next.type;
        }

        /// <summary>Closes the connection after what was sent (the peer reads it, then sees the connection end); no event here.</summary>
        public override void DisconnectRemoteClient(ulong clientId)
        {
            Socket socket;
            lock (m_Connections)
            {
                m_Connections.TryGetValue(clientId, out socket);
                m_Connections.Remove(clientId);
            }
            Close(socket);
        }

        public override void DisconnectLocalClient() => DisconnectRemoteClient(ServerClientId);

        public override void Shutdown()
        {
            m_Listener?.Stop();
            m_Listener = null;
            List<Socket> sockets;
            lock (m_Connections)
            {
                sockets = new List<Socket>(m_Connections.Values);
                m_Connections.Clear();
            }
            foreach (var socket in sockets)
                Close(socket);
            m_Events.Clear();
        }

        private static void Close(Socket socket)
        {
            if (socket == null)
                return;
            try
            {
                socket.Shutdown(SocketShutdown.Send);
            }
            catch (Exception e) when (e is SocketException || e is ObjectDisposedException)
            {
            }
            socket.Close(1);
        }
    }
}

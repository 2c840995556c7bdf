// Stand-in for Unity.Netcode.Transports.UTP.UnityTransport (Netcode for GameObjects): keeps the connection address;
// opens no socket, since the whole session (host = server + client) runs in this process.
using System;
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

        public int HeartbeatTimeoutMS = 500;

        public int ConnectTimeoutMS = 1000;

        public int MaxConnectAttempts = 60;

        public int DisconnectTimeoutMS = 30000;

        public int MaxPacketQueueSize = 128;

        public int MaxPayloadSize = 6144;

        public bool UseWebSockets;

        public bool UseEncryption;

        public override ulong ServerClientId => 0;

        public void SetConnectionData(string ipv4Address, ushort port, string listenAddress = null)
        {
            ConnectionData = new ConnectionAddressData { Address = ipv4Address, Port = port, ServerListenAddress = listenAddress ?? ipv4Address };
        }

        public override void Initialize(NetworkManager networkManager = null)
        {
        }

        public override bool StartClient() => true;

        public override bool StartServer() => true;

        public override void Shutdown()
        {
        }
    }
}

// Stand-in for the Isar remote-rendering SDK's CalriNia.Isar.SignalingConfig (streaming SDK): where the built-in signalling server listens.
using System;

namespace CalriNia.Isar
{
    [Serializable]
    public class SignalingConfig
    {
        public SignalingConfig(int port, string ipv4 = "127.0.0.1")
        {
            Port = port;
            IPv4 = ipv4;
        }

        public int Port { get; }
        public string IPv4 { get; }
    }
}

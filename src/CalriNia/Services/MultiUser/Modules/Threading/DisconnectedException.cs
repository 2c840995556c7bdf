/*
 * Exception whose message names the remote endpoint of the socket that belongs to the given
 * TcpClient.
 */
using System;
using System.Net.Sockets;

namespace CalriNia.Services.MultiUser.Modules.Threading
{
    public class DisconnectedException : Exception
    {
        public DisconnectedException(TcpClient tcpClient)
            : base($"Connection to {tcpClient.Client.RemoteEndPoint} lost!")
        {
        }
    }
}

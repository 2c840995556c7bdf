/*
 * Base for runnables that work over a TcpClient, adding a connection test that receive loops call
 * between reads. Any sign of a lost link is reported by throwing DisconnectedException.
 */
using System;
using System.Linq;
using System.Net.Sockets;

namespace CalriNia.Services.MultiUser.Modules.Threading
{
    public abstract class ManagedTcpTransmissionClient : ManagedResetRunnable
    {

        public virtual TcpClient TcpClient { get; set; }

        protected ManagedTcpTransmissionClient(MultiUserService service) : base(service)
        {
        }
        
        protected void CheckIfTcpClientIsConnected()
        {
            if (TcpClient == null || TcpClient.Client == null || !TcpClient.Connected)
            {
                throw new DisconnectedException(TcpClient);
            }
            
            var socket = TcpClient.Client;
            if (socket == null)
            {
                throw new DisconnectedException(TcpClient);
            }
            // Poll with a zero timeout returns true when data is readable or the peer has closed
            // or reset the connection; with nothing available, it means the connection ended.
            if (socket.Poll(0, SelectMode.SelectRead))
            {
                var stream = TcpClient.GetStream();
                // No more data is going to come through, so we stop the connection
                if (stream == null || !stream.DataAvailable)
                {
                    throw new DisconnectedException(TcpClient);
                }
            }

            // Asks the operating system for its TCP table and keeps the entries whose local and
            // remote endpoints both equal this socket's; the first match must be Established, or
            // the link counts as lost.
            var activeTcpConnections = System.Net.NetworkInformation
                .IPGlobalProperties.GetIPGlobalProperties()
                .GetActiveTcpConnections()
                .Where(IsActiveConnection)
                .ToArray();
            if (activeTcpConnections.Length == 0 || activeTcpConnections[0].State != System.Net.NetworkInformation.TcpState.Established)
            {
                throw new DisconnectedException(TcpClient);
            }
        }

        /// <summary>
        /// Tries to parse an <see cref="System.Net.NetworkInformation.IPGlobalProperties"/> Connection and compares it with <see cref="TcpClient"/>
        /// </summary>
        private bool IsActiveConnection(System.Net.NetworkInformation.TcpConnectionInformation tcpConnectionInformation)
        {
            if (TcpClient == null || TcpClient.Client == null)
            {
                return false;
            }

            var client = TcpClient.Client;
            var localEndPoint = tcpConnectionInformation.LocalEndPoint;
            var remoteEndPoint = tcpConnectionInformation.RemoteEndPoint;
            // Compares full endpoints, address and port, so another connection between the same
            // hosts does not match.
            return localEndPoint.Equals(client.LocalEndPoint)
                   && remoteEndPoint.Equals(client.RemoteEndPoint);
        }
    }
}

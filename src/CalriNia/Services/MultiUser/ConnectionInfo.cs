/*
 * Pairs a network connection with its session and host address; the local port is read through the
 * connection's service on each access.
 */
namespace CalriNia.Services.MultiUser
{
    public class ConnectionInfo
    {
        public SessionInfo SessionInfo = null;

        public NetworkConnection Connection = null;

        public SerializedIpAddress HostAddress = null;

        private MultiUserService _service => Connection.Service;

        /// <summary>
        /// This needs a non-null Connection, because the service is reached through it.
        /// </summary>
        public int LocalPort => _service.LocalServerPort;

        public ConnectionInfo(NetworkConnection connection)
        {
            Connection = connection;
        }
    }
}

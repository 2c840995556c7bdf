/*
 * Keeps every NetworkConnection in one of two groups, persistent and temporary, each indexed by
 * its TcpClient, plus one id map shared by both groups. It also counts persistent additions in
 * _lastConnectionId. Temporary connections are created from a transmission client and removed
 * later; persistent ones are added from outside, with their client and remote IP recorded in side
 * sets. Closing a connection first removes it from every map, then closes it and raises its
 * disconnected event, while CloseAll closes and clears everything and resets the counter. Each
 * collection is locked on itself before it is read or changed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using CalriNia.VeldeLin.Core.Application;
using CalriNia.Services.MultiUser.Modules.Threading;

namespace CalriNia.Services.MultiUser.Modules
{
    public class NetworkConnectionRegistry
    {
        private readonly MultiUserService _service;
        /// <summary>
        /// This set decides whether a connection counts as persistent; the TcpClient map, client
        /// set and IP set mirror it and are updated alongside it.
        /// </summary>
        private readonly HashSet<NetworkConnection> _persistentConnections = new HashSet<NetworkConnection>();
        private readonly HashSet<TcpClient> _persistentConnectionTcpClients = new HashSet<TcpClient>();
        private readonly HashSet<IPAddress> _persistentConnectionIpAddresses = new HashSet<IPAddress>();
        /// <summary>
        /// Holds both temporary and persistent connections keyed by ConnectionId, so id lookups
        /// cover both groups.
        /// </summary>
        private readonly Dictionary<int, NetworkConnection> _idToConnection = new Dictionary<int, NetworkConnection>();
        private readonly Dictionary<TcpClient, NetworkConnection> _tcpClientToConnection = new Dictionary<TcpClient, NetworkConnection>();
        private readonly HashSet<NetworkConnection> _temporaryConnections = new HashSet<NetworkConnection>();
        private readonly Dictionary<TcpClient, NetworkConnection> _tempTcpConnectionMap = new Dictionary<TcpClient, NetworkConnection>();

        /// <summary>
        /// Goes up by one for every persistent connection added; SetAsHost starts it at 1 and
        /// CloseAll resets it to 0. For example, a host that then adds two connections reads 3.
        /// </summary>
        private int _lastConnectionId;
        public int LastConnectionId => _lastConnectionId;

        public NetworkConnectionRegistry(MultiUserService service)
        {
            _service = service;
        }

        public NetworkConnection[] PersistentConnections
        {
            get
            {
                lock (_persistentConnections)
                {
                    // Returns a copy taken under the lock, so callers can iterate it while
                    // connections are added or removed.
                    return _persistentConnections.ToArray();
                }
            }
        }

        public void SetAsHost()
        {
            _lastConnectionId = 1;
        }

        private bool TryGetPersistentConnectionByTcpClient(TcpClient tcpClient, out NetworkConnection networkConnection)
        {
            lock (_tcpClientToConnection)
            {
                return _tcpClientToConnection.TryGetValue(tcpClient, out networkConnection);
            }
        }

        public bool TryGetConnectionByTcpClient(TcpClient tcpClient, out NetworkConnection networkConnection)
        {
            // Persistent connections are checked first, so a TcpClient present in both maps
            // resolves to the persistent one.
            if (TryGetPersistentConnectionByTcpClient(tcpClient, out networkConnection))
            {
                return true;
            }

            return TryGetTemporaryConnectionByTcpClient(tcpClient, out networkConnection);
        }

        /// <summary>
        /// Used by CloseConnection(int); it does not distinguish temporary from persistent ids.
        /// </summary>
        private bool TryGetAnyConnectionById(int id, out NetworkConnection networkConnection)
        {
            lock (_idToConnection)
            {
                return _idToConnection.TryGetValue(id, out networkConnection);
            }
        }

        private bool TryGetTemporaryConnectionByTcpClient(TcpClient tcpClient, out NetworkConnection networkConnection)
        {
            lock (_tempTcpConnectionMap)
            {
                return _tempTcpConnectionMap.TryGetValue(tcpClient, out networkConnection);
            }
        }

        public bool TryGetPersistentConnectionById(int id, out NetworkConnection networkConnection)
        {
            lock (_idToConnection)
            {
                // Negative ids are rejected with an error log. The lookup itself uses the shared
                // id map, so a temporary connection with a matching id is also returned.
                if (id < 0)
                {
                    var error = $"Persistent connections have positive IDs but you provided {id}!";
                    _service.DebugLogError(error);
                    networkConnection = null;
                    return false;
                }

                return _idToConnection.TryGetValue(id, out networkConnection);
            }
        }

        public bool CheckIfPersistentIdExists(int id)
        {
            if (id < 0)
            {
                var errorMsg = $"Persistent NetworkIdentities are positive but you provided {id}";
                _service.DebugLogError(errorMsg);
                return false;
            }

            // Locks the id map and then the persistent set, the same order AddPersistentConnection
            // uses. Unlike TryGetPersistentConnectionById, this returns false for an id that maps
            // to a temporary connection.
            lock (_idToConnection)
            {
                if (_idToConnection.ContainsKey(id))
                {
                    lock (_persistentConnections)
                    {
                        return _persistentConnections.Contains(_idToConnection[id]);
                    }
                }
            }

            return false;
        }

        public bool IsConnectionIdRegistered(int id)
        {
            lock (_idToConnection)
            {
                return _idToConnection.ContainsKey(id);
            }
        }

        public bool RemoveTemporaryConnection(NetworkConnection connection)
        {
            // Look for this specific temporary connection in the temporary connections
            lock (_temporaryConnections)
            {
                // An unknown connection is logged as an error and leaves all maps untouched; the
                // return value tells the caller whether anything was removed.
                if (!_temporaryConnections.Contains(connection))
                {
                    var msg = $"Temporary connection {connection.ConnectionId} not existing.";
                    _service.DebugLogError(msg);
                    return false;
                }

                _temporaryConnections.Remove(connection);
            }

            lock (_idToConnection)
            {
                _idToConnection.Remove(connection.ConnectionId);
            }

            lock (_tempTcpConnectionMap)
            {
                _tempTcpConnectionMap.Remove(connection.TcpClient);
            }
            return true;
        }

        private void RemovePersistentConnection(NetworkConnection networkConnection)
        {
            // Look for this specific connection in the persistent connections
            // Make sure the connection exists
            lock (_persistentConnections)
            {
                // Membership in the persistent set is checked first; a missing connection only
                // gets a warning, and the other maps are left as they are.
                if (!_persistentConnections.Contains(networkConnection))
                {
                    var msg = $"Connection {networkConnection.ConnectionId} was not added or already removed";
                    _service.DebugLogWarning(msg);
                    return;
                }

                _persistentConnections.Remove(networkConnection);
            }

            lock (_tcpClientToConnection)
            {
                _tcpClientToConnection.Remove(networkConnection.TcpClient);
            }

            lock (_persistentConnectionTcpClients)
            {
                _persistentConnectionTcpClients.Remove(networkConnection.TcpClient);
            }

            lock (_persistentConnectionIpAddresses)
            {
                _persistentConnectionIpAddresses.Remove(networkConnection.RemoteEndPoint.Address);
            }

            lock (_idToConnection)
            {
                _idToConnection.Remove(networkConnection.ConnectionId);
            }
        }

        public void AddPersistentConnection(NetworkConnection networkConnection)
        {
            // Both locks are held for the whole add, so the id map and persistent set change
            // together; the TcpClient and IP locks are taken inside them.
            lock (_idToConnection)
            lock (_persistentConnections)
            {
                if (_persistentConnections.Contains(networkConnection))
                {
                    var msg = $"Connection {networkConnection.ConnectionId} was already added";
                    _service.DebugLogWarning(msg);
                    return;
                }

                // The indexer overwrites any entry already stored under this id, such as a
                // temporary connection that used the same id.
                _idToConnection[networkConnection.ConnectionId] = networkConnection;
                lock (_tcpClientToConnection)
                {
                    _tcpClientToConnection[networkConnection.TcpClient] = networkConnection;
                }
                lock (_persistentConnectionTcpClients)
                {
                    _persistentConnectionTcpClients.Add(networkConnection.TcpClient);
                }
                lock (_persistentConnectionIpAddresses)
                {
                    _persistentConnectionIpAddresses.Add(networkConnection.RemoteEndPoint.Address);
                }
                _persistentConnections.Add(networkConnection);
                _lastConnectionId++;
            }
        }

        public NetworkConnection CreateTemporaryConnection(
            ManagedTcpTransmissionClient temporaryConnectionHandler)
        {
            var tcpClient = temporaryConnectionHandler.TcpClient;
            NetworkConnection temporaryConnection;
            lock (_tempTcpConnectionMap)
            {
                // Dictionary.Add throws ArgumentException if this TcpClient already has a
                // temporary connection, and the id map below throws the same way for a duplicate
                // ConnectionId.
                temporaryConnection = new NetworkConnection(_service, temporaryConnectionHandler);
                // The new connection goes into the TcpClient map, the temporary set and the id
                // map, which are the three entries RemoveTemporaryConnection later undoes.
                _tempTcpConnectionMap.Add(tcpClient, temporaryConnection);
            }

            // Also save it to the temporary connection IDs so we can close it if needed
            lock (_temporaryConnections)
            {
                _temporaryConnections.Add(temporaryConnection);
            }

            lock (_idToConnection)
            {
                _idToConnection.Add(temporaryConnection.ConnectionId, temporaryConnection);
            }

            return temporaryConnection;
        }

        public void CloseConnection(int connectionId)
        {
            // Looks in the shared id map, so this closes temporary and persistent connections
            // alike; an unknown id is only logged.
            if (!TryGetAnyConnectionById(connectionId, out var networkConnection))
            {
                var msg = $"Couldn't find connection with id {connectionId}";
                _service.DebugLogWarning(msg);
                return;
            }

            CloseConnection(networkConnection);
        }

        public void CloseConnection(NetworkConnection networkConnection)
        {
            CalnoDex.DebugLog("Closing connection...", this);

            // Remove connection right away to ensure it's not being used anymore
            RemoveConnection(networkConnection);

            // This will stop the receiver thread and cause the disconnected event to be fired
            try
            {
                networkConnection.Close();
            }
            catch (Exception e)
            {
                // ignored
            }

            // Raised even when Close threw, so listeners always learn the connection is gone.
            networkConnection.OnDisconnected(LocalSocketError.ConnectionLost);
        }

        private void RemoveConnection(NetworkConnection networkConnection)
        {
            // IsTemporaryConnection picks which maps to clean; a temporary connection never
            // touches the persistent client and IP sets.
            if (networkConnection.IsTemporaryConnection)
            {
                RemoveTemporaryConnection(networkConnection);
                return;
            }

            RemovePersistentConnection(networkConnection);
        }

        // Close all connections and reset
        public void CloseAll()
        {
            lock (_persistentConnections)
            {
                // Each Close is wrapped so that one failing connection does not stop the rest from
                // closing. Unlike CloseConnection, no disconnected event is raised here.
                foreach (var conn in _persistentConnections)
                {
                    try
                    {
                        conn.Close();
                    }
                    catch (Exception e)
                    {
                        //No problem
                    }
                }

                // The set is cleared only after every connection in it has been asked to close.
                _persistentConnections.Clear();
            }

            lock (_idToConnection)
            {
                _idToConnection.Clear();
            }

            lock (_tcpClientToConnection)
            {
                _tcpClientToConnection.Clear();
            }


            lock (_persistentConnectionTcpClients)
            {
                _persistentConnectionTcpClients.Clear();
            }

            lock (_persistentConnectionIpAddresses)
            {
                _persistentConnectionIpAddresses.Clear();
            }
            
            lock (_temporaryConnections)
            {
                // Temporary connections are closed the same way, with each failure ignored.
                foreach (var part in _temporaryConnections)
                {
                    try
                    {
                        part.Close();
                    }
                    catch (Exception e)
                    {
                        //No problem
                    }
                }

                _temporaryConnections.Clear();
            }

            lock (_tempTcpConnectionMap)
            {
                _tempTcpConnectionMap.Clear();
            }

            // Reset to 0, not to the host starting value that SetAsHost sets.
            _lastConnectionId = 0;

            lock (_persistentConnectionTcpClients)
            {
                foreach (var client in _persistentConnectionTcpClients)
                {
                    if (client != null)
                    {
                        try
                        {
                            client.Close();
                        }
                        catch (Exception e)
                        {
                            //No problem
                        }
                    }
                }

                _persistentConnectionTcpClients.Clear();
            }
        }
    }
}

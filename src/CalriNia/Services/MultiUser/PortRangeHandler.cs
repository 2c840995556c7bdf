/*
 * Hands out ports one at a time from the inclusive range MinPort to MaxPort, minus ExcludedPorts,
 * through a queue. Start builds the queue and a fixed set of the original ports. TryGetFreePort
 * dequeues ports until one can actually be bound, and ReleasePort puts a port back in sorted
 * order. A port found busy is dropped until the pool is rebuilt, and all queue access goes through
 * _portLock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using CalriNia.VeldeLin.Core.Application;
using UnityEngine;

namespace CalriNia.Services.MultiUser
{
    public class PortRangeHandler
    {
        private readonly object _portLock = new object();
        /// <summary>
        /// Ports still to hand out, kept in ascending order after Start or ReleasePort.
        /// </summary>
        private Queue<int> _availablePorts = new Queue<int>();
        /// <summary>
        /// Fixed at Start, so ReleasePort can never add a port outside the configured range.
        /// </summary>
        private HashSet<int> _originalAvailablePorts = new HashSet<int>();
        /// <summary>
        /// Sentinel returned when no port can be given; int.MinValue is never a real port number.
        /// </summary>
        private const int INVALID_PORT = int.MinValue;
        /// <summary>
        /// ExcludedPorts, MinPort and MaxPort are read only when Start runs.
        /// </summary>
        public List<int> ExcludedPorts = new List<int>();

        private readonly string _name = "PortRangeHandler";

        public int MinPort;
        public int MaxPort;

        public int Count
        {
            get
            {
                lock (_portLock)
                {
                    return _availablePorts.Count;
                }
            }
        }
        
        public int NextPort
        {
            get
            {
                lock (_portLock)
                {
                    // Peek throws InvalidOperationException on an empty queue, so check Count
                    // first.
                    return _availablePorts.Peek();
                }
            }
        }
        
        public void Start()
        {
            lock (_portLock)
            {
                InitializeRange();
            }
        }

        private void InitializeRange()
        {
            var portList = CreatePortList();
            UpdateAvailablePorts(portList);
            _originalAvailablePorts = new HashSet<int>(portList);
        }

        private void UpdateAvailablePorts(List<int> ports)
        {
            _availablePorts = new Queue<int>(ports);
        }

        private List<int> CreatePortList()
        {
            var availablePorts = new List<int>();
            
            // A single-port range returns MinPort without consulting ExcludedPorts.
            if (MaxPort == MinPort)
            {
                availablePorts.Add(MinPort);
                return availablePorts;
            }
            
            // Example: MinPort 5000, MaxPort 5004 and ExcludedPorts {5002} give a count of 5.
            // Range yields 5000 to 5004, and Except leaves 5000, 5001, 5003 and 5004. If MaxPort
            // is more than one below MinPort, the count is negative and Enumerable.Range throws.
            var lenght = MaxPort - MinPort + 1;
            availablePorts = Enumerable.Range(MinPort, lenght)
                .Except(ExcludedPorts)
                .ToList();
            
            return availablePorts; 
        }
        
        public int TryGetFreePort()
        {
            lock (_portLock)
            {
                // The loop re-reads Count after each dequeue and ends when the queue is empty.
                // Ports found busy are not put back.
                for (var i = Count; i > 0; i = Count)
                {
                    var port = TryGetNextPort();
                    if (!IsValidPort(port))
                    {
                        DebugLogWarning($"No available ports left in port pool!");
                        return INVALID_PORT;
                    }
                    
                    var tookPortMsg = $"Took port {port} out of pool.";
                    DebugLog(tookPortMsg);
                    if (IsPortFree(port))
                    {
                        var portFoundMsg = $"Port {port} available for use.";
                        DebugLog(portFoundMsg);
                        return port;
                    }
                    
                    var canNotUsePortMsg = $"Can not use {port}. Is already used by other service. ";
                    var trying = "Trying to get next port from pool.";
                    canNotUsePortMsg += trying;
                    DebugLog(canNotUsePortMsg);
                }
            }
            // An exhausted queue is rebuilt from scratch, so the next call retries every port, but
            // this call still returns INVALID_PORT. Calling this before Start also ends here.
            Start();
            return INVALID_PORT;
        }

        public bool IsValidPort(int port)
        {
            return port != INVALID_PORT;
        }

        public static bool IsPortFree(int port)
        {
            TcpListener tcpListener = null;
            UdpClient udpClient = null;
            try
            {
                // The port counts as free only if both a TCP listener and a UDP socket can bind
                // it. Both are closed again, so the port is probed, not held.
                tcpListener = new TcpListener(IPAddress.Any, port);
                tcpListener.Start();
                udpClient = new UdpClient(port);

                tcpListener.Stop();
                udpClient.Close();
                udpClient.Dispose();
                var foundMsg = $"Found Port: {port}.";
                CalnoDex.EnqueueActionToMainThreadQueue(()=>Debug.Log(foundMsg));
                return true;
            }
            catch (SocketException e)
            {
                // Only error code 10048 gets its own log line. Any SocketException still releases
                // what was opened and reports the port as busy.
                if (e.ErrorCode == 10048)
                {
                    CalnoDex.EnqueueActionToMainThreadQueue(()=>Debug.Log("Port already used."));
                }
                
                tcpListener?.Stop();
                udpClient?.Close();
                udpClient?.Dispose();
                return false;
            }
            catch (Exception)
            {
                return false;
            }
        }
        
        private int TryGetNextPort()
        {
            lock (_portLock)
            {
                if (_availablePorts.Count == 0)
                {
                    return INVALID_PORT;
                }
                
                return _availablePorts.Dequeue();
            }
        }

        public void ReleasePort(int port)
        {
            lock (_portLock)
            {
                var putMsg = $"Putting port {port} back to port pool.";
                DebugLog(putMsg);
                
                // Ports outside the original pool, and ports already queued, are ignored, so
                // releasing a port twice cannot duplicate it.
                if (!_originalAvailablePorts.Contains(port))
                {
                    var noMemberMsg = $"Port {port} was not part of original port pool.";
                    DebugLog(noMemberMsg);
                    return;
                }
                
                if (_availablePorts.Contains(port))
                {
                    var alreadyInPoolMsg = $"Port {port} already in pool.";
                    DebugLog(alreadyInPoolMsg);
                    return;
                }
                
                _availablePorts.Enqueue(port);
                // The queue is rebuilt sorted, so the lowest free port comes out next: queue
                // [5003, 5004] plus a released 5001 becomes [5001, 5003, 5004].
                var portList = _availablePorts.ToList();
                portList.Sort();
                UpdateAvailablePorts(portList);
                var finalMsg = $"Put back {port} to port pool. Now available ports: {_availablePorts.Count}";
                DebugLog(finalMsg);
            }
        }

        private void DebugLog(string msg)
        {
            var finalMsg = _name+ ": " + msg;
            CalnoDex.EnqueueActionToMainThreadQueue(()=>Debug.Log(finalMsg));
        }

        private void DebugLogWarning(string msg)
        {

            var finalMsg = _name+ ": " + msg;
            CalnoDex.EnqueueActionToMainThreadQueue(()=>Debug.LogWarning(finalMsg));
        }
        
        
    }
}

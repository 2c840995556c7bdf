/*
 * Hands out signaling ports from the inclusive range MinPort to MaxPort, minus ExcludedPorts,
 * lowest port first. Start builds the queue and remembers the original set, so MinPort, MaxPort
 * and ExcludedPorts must be set before it. TryGetNextPort takes the next port or returns
 * int.MinValue when none is left. ReleasePort returns a port only if it came from the original set
 * and is not already free, then re-sorts the queue. Queue access goes through _portLock.
 */
using System.Collections.Generic;
using System.Linq;
using CalriNia.VeldeLin.Utilities.AppLauncherUtils;

namespace StandaloneRuntimeBroker.Server
{
    public class PortRangeHandler
    {
        readonly object _portLock = new object();
        Queue<int> _availablePorts = new Queue<int>();
        HashSet<int> _originalAvailablePorts = new HashSet<int>();

        public List<int> ExcludedPorts = new List<int>();

        private const int INVALID_PORT = int.MinValue;

        /// <summary>
        /// The defaults give ports 9999 to 10004.
        /// </summary>
        private int _minPort = LauncherSettings.DEFAULT_MIN_SIGNALING_PORT;
        private int _maxPort = LauncherSettings.DEFAULT_MAX_SIGNALING_PORT;

        public int MinPort
        {
            get => _minPort;
            set
            {
                // Negative values are ignored. Nothing checks that MinPort is not above MaxPort.
                if (value < 0)
                {
                    return;
                }
                _minPort = value;
            }
        }

        public int MaxPort
        {
            get => _maxPort;
            set
            {
                if (value < 0)
                {
                    return;
                }
                _maxPort = value;
            }
        }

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
                    // Queue.Peek throws InvalidOperationException when no port is left.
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
            List<int> availablePorts = CreatePortList();
            UpdateAvailablePorts(availablePorts);
            _originalAvailablePorts = new HashSet<int>(availablePorts);
        }

        private void UpdateAvailablePorts(List<int> ports)
        {
            _availablePorts = new Queue<int>(ports);
        }

        private List<int> CreatePortList()
        {
            List<int> portsWithoutExcluded = new List<int>();

            // With one port in the range, that port is used even if it is in ExcludedPorts.
            if (MaxPort == MinPort)
            {
                portsWithoutExcluded.Add(MinPort);
                return portsWithoutExcluded;
            }

            // Example: 9999 to 10004 gives 6 ports; excluding 10001 leaves 9999, 10000, 10002,
            // 10003, 10004. If MaxPort is exactly MinPort - 1 the count is 0 and the list is
            // empty. A lower MaxPort makes the count negative and Enumerable.Range throws.
            int numPorts = MaxPort - MinPort + 1;

            portsWithoutExcluded = Enumerable.Range(MinPort, numPorts).Except(ExcludedPorts).ToList();

            return portsWithoutExcluded;
        }

        public bool IsValidPort(int port)
        {
            return port != INVALID_PORT;
        }

        public int TryGetNextPort()
        {
            lock (_portLock)
            {
                if (_availablePorts.Count == 0)
                {
                    // This returns INVALID_PORT rather than throwing, unlike NextPort.
                    return INVALID_PORT;
                }
                return _availablePorts.Dequeue();
            }
        }

        public void ReleasePort(int port)
        {
            lock (_portLock)
            {
                if (!_originalAvailablePorts.Contains(port))
                {
                    // Ports outside the original range, or ones that were excluded, are never
                    // added.
                    return;
                }
                if (_availablePorts.Contains(port))
                {
                    // A port that is already free is not added again, so the queue holds no
                    // duplicates.
                    return;
                }

                // Example: with 10002 and 10003 free, releasing 9999 rebuilds the queue as 9999,
                // 10002, 10003, so the lowest port is handed out next.
                _availablePorts.Enqueue(port);
                //fill port again
                List<int> orderedPorts = _availablePorts.ToList();
                //set it back in order
                orderedPorts.Sort();
                //reset available ports
                UpdateAvailablePorts(orderedPorts);
            }
        }
    }
}

/*
 * Serializable port range, inclusive on both ends, with value equality over both bounds; Length
 * counts ports, so 20000 to 20050 gives 51.
 */
using System;

namespace CalriNia.Services.MultiUser
{
    using UnityEngine;

    [Serializable]
    public struct PortRange : IEquatable<PortRange>
    {
        /// <summary>
        /// Min(1) only limits values edited in the Unity inspector. The constructor accepts any
        /// numbers, and a max below the min gives a Length of zero or less.
        /// </summary>
        [SerializeField]
        [Min(1)]
        private int _minPort;
        [SerializeField]
        [Min(1)]
        private int _maxPort;

        public int MinPort => _minPort;

        public int MaxPort => _maxPort;

        public int Length => MaxPort - MinPort + 1;

        public PortRange(int minPort, int maxPort)
        {
            _minPort = minPort;
            _maxPort = maxPort;
        }

        public static bool operator ==(PortRange a, PortRange b)
        {
            return a.Equals(b);
        }

        public static bool operator !=(PortRange a, PortRange b)
        {
            return !a.Equals(b);
        }

        public bool Equals(PortRange other)
        {
            return _minPort == other._minPort && _maxPort == other._maxPort;
        }

        public override bool Equals(object obj)
        {
            return obj is PortRange other && Equals(other);
        }

        public override int GetHashCode()
        {
            // unchecked lets the multiplication wrap on overflow instead of throwing in checked
            // builds.
            unchecked
            {
                return (_minPort.GetHashCode() * 397) ^ _maxPort.GetHashCode();
            }
        }
    }
}

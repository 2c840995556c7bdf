/*
 * Describes one known session: its id, display name and reachable addresses. It can be built from
 * a received broadcast, from a single name when creating a session, or from one address for a
 * direct connection. LastReceiveBroadCastTime starts at construction time and is otherwise left to
 * callers.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace CalriNia.Services.MultiUser
{
    [Serializable]
    public class SessionInfo
    {
        const string DEFAULT_ID = "DirectConnect";

        public string UniqueId => _uniqueID;
        public string DisplayName
        {
            get => _displayName;
            set => _displayName = value;
        }
        public List<SerializedIpAddress> Addresses => _addresses;
        /// <summary>
        /// Throws when the list is empty, as it is after the name-only constructor.
        /// </summary>
        public SerializedIpAddress FirstAddress => _addresses[0];

        [SerializeField]
        string _uniqueID = null;
        [SerializeField]
        string _displayName = null;
        [SerializeField]
        private List<SerializedIpAddress> _addresses = new List<SerializedIpAddress>();

        public DateTime LastReceiveBroadCastTime = DateTime.Now;

        public SessionInfo(string uniqueOwnerDeviceId, SerializedIpAddress address, string sessionDisplayName)
        {
            _uniqueID = uniqueOwnerDeviceId;
            _displayName = sessionDisplayName;

            _addresses.Add(address);
        }

        public SessionInfo(SessionBroadcastInfo broadcastInfo) : this
            (broadcastInfo.SessionId, broadcastInfo.Address, broadcastInfo.DisplayName)
        {

        }

        /// <summary>
        /// Leaves the address list empty, so id and display name are the same given name.
        /// </summary>
        public SessionInfo(string name)
        {
            // used when creating
            _uniqueID = name;
            _displayName = name;
        }

        /// <summary>
        /// Both id and display name become "DirectConnect".
        /// </summary>
        public SessionInfo(SerializedIpAddress ip)
        {
            // Used by the DirectConnect
            _uniqueID = DEFAULT_ID;
            _displayName = DEFAULT_ID;
            _addresses.Add(ip);
        }

        /// <summary>
        /// Changes the port on the address objects themselves, so anyone else holding the same
        /// instances sees the new port too.
        /// </summary>
        public void UpdatePort(int newPort)
        {
            foreach (var address in _addresses)
            {
                if (address.Port != newPort)
                {
                    address.Port = newPort;
                }
            }
        }

        /// <summary>
        /// Gives the display name followed by the first address's IPandPort in parentheses, or just
        /// the display name when there are no addresses.
        /// </summary>
        public override string ToString()
        {
            string address = "";
            if (_addresses != null && _addresses.Count > 0)
            {
                address = $"({_addresses[0].IPandPort})";
            }
            return $"{_displayName}{address}";
        }
    }
}

/*
 * Finds this machine's IPv4 addresses for local session discovery and opens one broadcast-enabled
 * UDP sender bound to each. CollectBroadcastSenders returns those addresses, each paired with the
 * service's local server port. The senders stay in BroadcastSenders until Clear closes them.
 * Calling CollectBroadcastSenders again without Clear adds a second set of senders. The finalizer
 * also calls Clear, so collection of the object closes any sockets still held.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using CalriNia.Services.MultiUser;
using CalriNia.Services.MultiUser.Modules;
using CalriNia.Services.MultiUser.Modules.Threading;


namespace CalriNia.Services.MultiUser.SubServices.SessionHandler
{
    public class NetworkAddressExplorer
    {
        private readonly MultiUserService _service;
        /// <summary>
        /// Owned by this explorer. AddBroadcastSender fills it, and only Clear empties it.
        /// </summary>
        public readonly List<UdpClient> BroadcastSenders = new List<UdpClient>();

        public NetworkAddressExplorer(MultiUserService service) => this._service = service;

        ~NetworkAddressExplorer()
        {
            Clear();
        }
        /// <summary>
        /// Exceptions from closing are swallowed so that one failing socket does not stop the rest
        /// from being closed. The list is emptied either way.
        /// </summary>
        public void Clear()
        {
            for (int i = 0; i < BroadcastSenders.Count; i++)
            {
                UdpClient client = BroadcastSenders[i];
                try
                {
                    if (client != null)
                    {
                        client.Close();
                        client?.Dispose();
                    }
                }
                catch (Exception) { }
            }
            BroadcastSenders.Clear();
        }

        public List<SerializedIpAddress> CollectBroadcastSenders()
        {
            // A loopback broadcast address keeps discovery on this machine: one sender on the loopback address.
            if (IPAddress.IsLoopback(IPAddress.Parse(_service.LocalConfig.BroadCastAddress)))
            {
                AddBroadcastSender(IPAddress.Loopback);
                return new List<SerializedIpAddress> { new SerializedIpAddress(new IPEndPoint(IPAddress.Loopback, _service.LocalServerPort)) };
            }
            // Only IPv4 addresses are used, and only from interfaces that are up, Ethernet or
            // Wi-Fi, multicast-capable and IPv4-enabled. Each such address gets a sender and an
            // end point at LocalServerPort.
            List<UnicastIPAddressInformationCollection> uniCastAddresses = GetUniCastAddresses();
            List<SerializedIpAddress> localAddresses = new List<SerializedIpAddress>();
            foreach (UnicastIPAddressInformationCollection addressInformation in uniCastAddresses)
            {
                IEnumerable<UnicastIPAddressInformation> ipAddresses = addressInformation.Where(addressInfo => addressInfo.Address.AddressFamily == AddressFamily.InterNetwork); //Ipv4 addresses
                foreach (UnicastIPAddressInformation address in ipAddresses)
                {
                    AddBroadcastSender(address.Address);
                    var localPort = _service.LocalServerPort;
                    SerializedIpAddress localAddress = new SerializedIpAddress(new IPEndPoint(address.Address, localPort));
                    localAddresses.Add(localAddress);
                }
            }

            // Sorted with SerializedIpAddress's own comparison, so the result does not depend on
            // the order in which the interfaces were listed.
            localAddresses.Sort();
            return localAddresses;
        }
        
        /// <summary>
        /// Port 0 lets the system pick a free local port, and the Broadcast option allows sends to
        /// a broadcast address. If creating or binding fails, a warning is logged and that address
        /// gets no sender. CollectBroadcastSenders still returns the address.
        /// </summary>
        private void AddBroadcastSender(IPAddress ipAddress)
        {
            try
            {
                UdpClient newClient = new UdpClient();
                Socket socket = newClient.Client;
                IPEndPoint localEndPoint = new IPEndPoint(ipAddress, 0);

                socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.Broadcast, true);
                socket.Bind(localEndPoint);

                if (!BroadcastSenders.Contains(newClient)) BroadcastSenders.Add(newClient);
            }
            catch (Exception exp)
            {
                _service.DebugLogWarning($"Network Explorer:{exp.GetType()}:{exp.Message}\n\n{exp.StackTrace}");
            }
        }

        /// <summary>
        /// Returns one UnicastAddresses collection per qualifying interface. Interfaces with null
        /// IP properties are dropped.
        /// </summary>
        private List<UnicastIPAddressInformationCollection> GetUniCastAddresses()
        {
            return NetworkInterface.GetAllNetworkInterfaces()
                .Where(networkInterface => networkInterface.OperationalStatus == OperationalStatus.Up)
                .Where(networkInterface => networkInterface.NetworkInterfaceType == NetworkInterfaceType.Ethernet || networkInterface.NetworkInterfaceType == NetworkInterfaceType.Wireless80211)
                .Where(networkInterface => networkInterface.SupportsMulticast)
                .Where(networkInterface => networkInterface.Supports(NetworkInterfaceComponent.IPv4)) // this network adapter supports Ipv4 protocol
                .Select(networkInterface => networkInterface.GetIPProperties())
                .Where(properties => properties != null)
                .Select(property => property.UnicastAddresses)
                .ToList();
        }
    }
}

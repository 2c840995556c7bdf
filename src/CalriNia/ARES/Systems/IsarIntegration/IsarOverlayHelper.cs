/*
 * Builds the list of IPv4 addresses this machine can be reached under, each paired with its
 * network interface name. Every call enumerates the interfaces again, drops those that are down,
 * receive-only, report zero speed or have an excluded type, and collects the unicast IPv4
 * addresses of the rest. The sorted result is stored in a static field and returned read-only, and
 * it may be empty.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace CalriNia.ARES.Systems.IsarIntegration
{
    public static class IsarOverlayHelper
    {
        /// <summary>
        /// Holds the list from the most recent call to GetIPContainers; each call replaces it.
        /// </summary>
        private static ReadOnlyCollection<IPAddressIdentificationContainer> _ipContainers;
        
        public static ReadOnlyCollection<IPAddressIdentificationContainer> GetIPContainers()
        {
            var ipContainers = new List<IPAddressIdentificationContainer>();

            foreach (var networkInterface in NetworkInterface.GetAllNetworkInterfaces())
            {
                if (networkInterface.OperationalStatus != OperationalStatus.Up)
                    continue;
                if (networkInterface.IsReceiveOnly)
                    continue;
                if (networkInterface.Speed == 0)
                    continue;

                //exclude unsupported interface types
                switch (networkInterface.NetworkInterfaceType)
                {
                    // Any type not listed here passes, for example Ethernet, GigabitEthernet,
                    // Wireless80211 and Tunnel.
                    case NetworkInterfaceType.Unknown:
                    case NetworkInterfaceType.TokenRing:
                    case NetworkInterfaceType.Fddi:
                    case NetworkInterfaceType.BasicIsdn:
                    case NetworkInterfaceType.PrimaryIsdn:
                    case NetworkInterfaceType.Ppp:
                    case NetworkInterfaceType.Loopback:
                    case NetworkInterfaceType.Slip:
                    case NetworkInterfaceType.Atm:
                    case NetworkInterfaceType.GenericModem:
                    case NetworkInterfaceType.FastEthernetT:
                    case NetworkInterfaceType.Isdn:
                    case NetworkInterfaceType.FastEthernetFx:
                    case NetworkInterfaceType.AsymmetricDsl:
                    case NetworkInterfaceType.RateAdaptDsl:
                    case NetworkInterfaceType.SymmetricDsl:
                    case NetworkInterfaceType.VeryHighSpeedDsl:
                    case NetworkInterfaceType.IPOverAtm:
                    case NetworkInterfaceType.MultiRateSymmetricDsl:
                    case NetworkInterfaceType.HighPerformanceSerialBus:
                    case NetworkInterfaceType.Wman:
                    case NetworkInterfaceType.Wwanpp:
                    case NetworkInterfaceType.Wwanpp2:
                        continue;
                }
        
                foreach (var ip in networkInterface.GetIPProperties().UnicastAddresses)
                {
                    // Interfaces whose lowercased name contains virtual, pseudo or vethernet
                    // contribute no addresses. The check sits inside the address loop, so when the
                    // machine has more than one interface each of their addresses is skipped in
                    // turn.
                    var name = networkInterface.Name.ToLower();
                    if (name.Contains("virtual") ||
                        name.Contains("pseudo") ||
                        name.Contains("vethernet"))
                    {
                        //we just want to display the disconnected message if there are no other ip adresses/valid networks
                        //if we are lucky we found one and dont need to show it
                        if (NetworkInterface.GetAllNetworkInterfaces().Length != 1)
                        {
                            continue;
                        }
                        
                        var container = new IPAddressIdentificationContainer("-.-.-.-", "Network Connection Unavailable");
                        ipContainers.Add(container);
                        break;
                    }
            
                    // Only InterNetwork, meaning IPv4, addresses are kept; IPv6 entries are
                    // skipped.
                    if (ip.Address.AddressFamily != AddressFamily.InterNetwork) 
                        continue;
                    
                    var stringIp = ip.Address.ToString();
                    if (!string.IsNullOrEmpty(stringIp))
                    {
                        var container = new IPAddressIdentificationContainer(stringIp, networkInterface.Name);
                        ipContainers.Add(container);
                    }
                }
            }
            
            // Ordering comes from the default comparer of IPAddressIdentificationContainer.
            ipContainers.Sort();
            _ipContainers = ipContainers.AsReadOnly();
            return _ipContainers;
        }
    }
}

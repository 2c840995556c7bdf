using System;

namespace CalriNia.ARES.Systems.IsarIntegration
{
    public class IPAddressIdentificationContainer: IComparable<IPAddressIdentificationContainer>
    {
        public readonly string IPAddress;
        public readonly string NetworkInterfaceName;
        
        public IPAddressIdentificationContainer(string ipAddress, string networkInterfaceName)
        {
            NetworkInterfaceName = networkInterfaceName;
            IPAddress = ipAddress;
        }

        /// <summary>
        /// The arguments are swapped, so sorting gives descending order. The comparison is ordinal,
        /// character by character, not by numeric value. A null argument throws.
        /// </summary>
        public int CompareTo(IPAddressIdentificationContainer ip)
        {
            return String.CompareOrdinal(ip.IPAddress, IPAddress);
        }
    }
}

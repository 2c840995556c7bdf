using System.Linq;
using System.Net;

namespace _Absorber.Core.Utility.Extensions
{
    public static class IPExtensions
    {
        public static string GetLastSegment(this IPAddress address)
        {
            // Splits on dots, so for an IPv6 address the whole text comes back.
            return address.ToString().Split('.').Last();
        }
        
        public static string GetLastSegment(string address)
        {
            return address.Split('.').Last();
        }
    }
}

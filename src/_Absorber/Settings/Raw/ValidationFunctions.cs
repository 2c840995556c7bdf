using System;
using System.Net;
using System.Net.Sockets;

namespace _Absorber.Settings.Raw
{
    /// <summary>
    /// Checks on the addresses that settings and device messages carry.
    /// </summary>
    public static class ValidationFunctions
    {
        /// <summary>
        /// True for an absolute URL whose host is a dotted IPv4 address (e.g.
        /// rtsp://192.168.1.20:8554/stream); the components are its scheme, host and port (-1
        /// when the URL gives none and the scheme has no default).
        /// </summary>
        public static bool IsValidIPV4Url(string url, out (string scheme, string host, int port) uriComponents)
        {
            uriComponents = default;
            if (string.IsNullOrWhiteSpace(url) || !Uri.TryCreate(url, UriKind.Absolute, out var uri))
                return false;

            var host = uri.Host;
            if (uri.HostNameType != UriHostNameType.IPv4 || !IPAddress.TryParse(host, out var address) ||
                address.AddressFamily != AddressFamily.InterNetwork || host.Split('.').Length != 4)
                return false;

            uriComponents = (uri.Scheme, host, uri.Port);
            return true;
        }
    }
}

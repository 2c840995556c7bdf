using _Absorber.Core.Maps.Locations;

namespace _Absorber.Core.Network.Primatives
{
    /// <summary>
    /// Conversions between the map's Location and the network-safe NetworkLocation. Only latitude,
    /// longitude and altitude travel; RelativeAltitude is not sent.
    /// </summary>
    public static class NetworkLocationExtensions
    {
        public static Location ToLocation(this NetworkLocation location)
        {
            return new Location
            {
                Latitude = location.Latitude,
                Longitude = location.Longitude,
                Altitude = location.Altitude
            };
        }

        /// <summary>
        /// A null location gives the default NetworkLocation (0, 0, 0).
        /// </summary>
        public static NetworkLocation ToNetworkLocation(this Location location)
        {
            return location == null ? default : new NetworkLocation(location);
        }
    }
}

/*
 * Holds a latitude, a longitude and an altitude in a fixed 20-byte layout and gives it its own
 * compact network serialization. It converts to and from the game's Location and the Maps SDK's
 * LatLonAlt and LatLon. The + and − operators work on each component separately.
 * NetworkPointCollection and GeoPointCollection carry it across the network.
 */
using System.Runtime.InteropServices;
using _Absorber.Core.Maps.Locations;
using UnityEngine;
using Unity.Netcode;
using Microsoft.Geospatial;
using UnityNetcodePerformanceTools;

namespace _Absorber.Core.Network.Primatives
{
    /// <summary>
    /// Simplified network-safe struct for separating lat/lon from altitude.
    /// </summary>
    /// <remarks>DO NOT change the ordering or contents of this struct.  Increasing the size of this is fine</remarks>
    [StructLayout(LayoutKind.Explicit, Size = 20)]
    [System.Serializable]
    public record struct NetworkLocation : INetworkSerializable, System.IEquatable<NetworkLocation>
    {
         public const int SerializedSize = 10;
        /// <summary>
        /// The offsets follow the field sizes: two 8-byte doubles put Altitude at 16, and its 4
        /// bytes bring the total to the declared Size of 20.
        /// </summary>
        [FieldOffset(0)]
        public double Latitude;
        [FieldOffset(8)]
        public double Longitude;
        [FieldOffset(16)]
        public float Altitude;
        
        
        
        /// <summary>
        /// The same method both writes and reads through ref, so these three calls must keep their
        /// order on both sides. Reordering them, or putting a call between them, breaks the data
        /// for any peer built with the old order.
        /// </summary>
        public void NetworkSerialize<T>(BufferSerializer<T> serializer) where T : IReaderWriter
        {
            serializer.SerializeDoubleAsIntLL(ref Latitude);
            serializer.SerializeDoubleAsIntLL(ref Longitude);
            serializer.SerializeFloatAsHalf(ref Altitude);
        }

        public NetworkLocation(Location loc)
        {
            Latitude = loc.Latitude;
            Longitude = loc.Longitude;
            Altitude = loc.Altitude;
        }
        
        /// <summary>
        /// Converts a NetworkLocation into a LatLonAlt that is used in the Maps SDK
        /// </summary>
        public static implicit operator LatLonAlt(NetworkLocation location) => new(location.Latitude, location.Longitude, location.Altitude);
        
        /// <summary>
        /// Converts a Location into a NetworkLocation
        /// </summary>
        public static implicit operator NetworkLocation(Location location) => new(location);


        public static explicit operator LatLon(NetworkLocation location) => new(location.Latitude, location.Longitude);
        /// <summary>
        /// AltitudeInMeters is a double, and the cast to float drops precision on the way in.
        /// </summary>
        public static implicit operator NetworkLocation(LatLonAlt lla) => new() { Latitude = lla.LatitudeInDegrees, Longitude = lla.LongitudeInDegrees, Altitude = (float)lla.AltitudeInMeters };
        
        /// <summary>
        /// The sum is taken per component with no wrapping. For example, latitude 80 plus 20 gives
        /// 100, and longitude 170 plus 20 gives 190, and neither is normalised.
        /// </summary>
        public static NetworkLocation operator +(NetworkLocation left, NetworkLocation right) => new() { Latitude = left.Latitude + right.Latitude, Longitude = left.Longitude + right.Longitude, Altitude = left.Altitude + right.Altitude };
        /// <summary>
        /// Subtraction gives a per-component offset. For example, (10, 20, 5) minus (9, 19, 2) is
        /// (1, 1, 3).
        /// </summary>
        public static NetworkLocation operator -(NetworkLocation left, NetworkLocation right) => new() { Latitude = left.Latitude - right.Latitude, Longitude = left.Longitude - right.Longitude, Altitude = left.Altitude - right.Altitude };
    }
    
}

// Stand-in for the Bing Maps SDK's Microsoft.Geospatial.LatLon (map SDK): a WGS84 latitude/longitude in degrees.
using System;

namespace Microsoft.Geospatial
{
    [Serializable]
    public struct LatLon : IEquatable<LatLon>
    {
        public LatLon(double latitudeInDegrees, double longitudeInDegrees)
        {
            LatitudeInDegrees = latitudeInDegrees;
            LongitudeInDegrees = longitudeInDegrees;
        }

        public double LatitudeInDegrees { get; }
        public double LongitudeInDegrees { get; }
        public double LatitudeInRadians => LatitudeInDegrees * Math.PI / 180.0;
        public double LongitudeInRadians => LongitudeInDegrees * Math.PI / 180.0;

        public static LatLon FromRadians(double latitudeInRadians, double longitudeInRadians) =>
            new LatLon(latitudeInRadians * 180.0 / Math.PI, longitudeInRadians * 180.0 / Math.PI);

        /// <summary>Web Mercator position: X east, Y north, both in [-0.5, 0.5].</summary>
        public MercatorCoordinate ToMercatorCoordinate()
        {
            var lat = Math.Clamp(LatitudeInDegrees, -MercatorCoordinate.MaxLatitude, MercatorCoordinate.MaxLatitude) * Math.PI / 180.0;
            return new MercatorCoordinate(LongitudeInDegrees / 360.0, Math.Log(Math.Tan(Math.PI / 4 + lat / 2)) / (2 * Math.PI));
        }

        public bool Equals(LatLon other) => LatitudeInDegrees.Equals(other.LatitudeInDegrees) && LongitudeInDegrees.Equals(other.LongitudeInDegrees);
        public override bool Equals(object obj) => obj is LatLon other && Equals(other);
        public override int GetHashCode() => HashCode.Combine(LatitudeInDegrees, LongitudeInDegrees);
        public static bool operator ==(LatLon a, LatLon b) => a.Equals(b);
        public static bool operator !=(LatLon a, LatLon b) => !a.Equals(b);
        public override string ToString() => FormattableString.Invariant($"{LatitudeInDegrees}, {LongitudeInDegrees}");
    }
}

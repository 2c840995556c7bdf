// Stand-in for the Bing Maps SDK's Microsoft.Geospatial.LatLonAlt (map SDK): a latitude/longitude with an altitude in metres.
using System;

namespace Microsoft.Geospatial
{
    [Serializable]
    public struct LatLonAlt : IEquatable<LatLonAlt>
    {
        public LatLonAlt(double latitudeInDegrees, double longitudeInDegrees, double altitudeInMeters)
        {
            LatLon = new LatLon(latitudeInDegrees, longitudeInDegrees);
            AltitudeInMeters = altitudeInMeters;
        }

        public LatLonAlt(LatLon latLon, double altitudeInMeters)
        {
            LatLon = latLon;
            AltitudeInMeters = altitudeInMeters;
        }

        public LatLon LatLon { get; }
        public double AltitudeInMeters { get; }
        public double LatitudeInDegrees => LatLon.LatitudeInDegrees;
        public double LongitudeInDegrees => LatLon.LongitudeInDegrees;
        public double LatitudeInRadians => LatLon.LatitudeInRadians;
        public double LongitudeInRadians => LatLon.LongitudeInRadians;

        public bool Equals(LatLonAlt other) => LatLon.Equals(other.LatLon) && AltitudeInMeters.Equals(other.AltitudeInMeters);
        public override bool Equals(object obj) => obj is LatLonAlt other && Equals(other);
        public override int GetHashCode() => HashCode.Combine(LatLon, AltitudeInMeters);
        public static bool operator ==(LatLonAlt a, LatLonAlt b) => a.Equals(b);
        public static bool operator !=(LatLonAlt a, LatLonAlt b) => !a.Equals(b);
        public override string ToString() => FormattableString.Invariant($"{LatitudeInDegrees}, {LongitudeInDegrees}, {AltitudeInMeters}");
    }
}

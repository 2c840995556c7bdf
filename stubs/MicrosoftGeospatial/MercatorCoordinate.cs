// Stand-in for the Bing Maps SDK's Microsoft.Geospatial.MercatorCoordinate (map SDK): a Web Mercator position, X east and Y north in [-0.5, 0.5], with vector arithmetic.
using System;

namespace Microsoft.Geospatial
{
    [Serializable]
    public struct MercatorCoordinate : IEquatable<MercatorCoordinate>
    {
        public const double MaxLatitude = 85.05112877980659;

        public MercatorCoordinate(double x, double y)
        {
            X = x;
            Y = y;
        }

        public double X { get; }
        public double Y { get; }

        public LatLon ToLatLon()
        {
            var lat = (2 * Math.Atan(Math.Exp(Y * 2 * Math.PI)) - Math.PI / 2) * 180.0 / Math.PI;
            var lon = X * 360.0;
            return new LatLon(lat, lon);
        }

        public static MercatorCoordinate operator +(MercatorCoordinate a, MercatorCoordinate b) => new MercatorCoordinate(a.X + b.X, a.Y + b.Y);
        public static MercatorCoordinate operator -(MercatorCoordinate a, MercatorCoordinate b) => new MercatorCoordinate(a.X - b.X, a.Y - b.Y);
        public static MercatorCoordinate operator -(MercatorCoordinate a) => new MercatorCoordinate(-a.X, -a.Y);
        public static MercatorCoordinate operator *(MercatorCoordinate a, double s) => new MercatorCoordinate(a.X * s, a.Y * s);
        public static MercatorCoordinate operator *(double s, MercatorCoordinate a) => new MercatorCoordinate(a.X * s, a.Y * s);
        public static MercatorCoordinate operator /(MercatorCoordinate a, double s) => new MercatorCoordinate(a.X / s, a.Y / s);

        public bool Equals(MercatorCoordinate other) => X.Equals(other.X) && Y.Equals(other.Y);
        public override bool Equals(object obj) => obj is MercatorCoordinate other && Equals(other);
        public override int GetHashCode() => HashCode.Combine(X, Y);
        public static bool operator ==(MercatorCoordinate a, MercatorCoordinate b) => a.Equals(b);
        public static bool operator !=(MercatorCoordinate a, MercatorCoordinate b) => !a.Equals(b);
        public override string ToString() => FormattableString.Invariant($"({X}, {Y})");
    }
}

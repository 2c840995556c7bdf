// Stand-in for CoordinateSharp's ECEF (coordinate library): earth-centred, earth-fixed X/Y/Z in kilometres on WGS84, both ways.
using System;
using System.Globalization;
using System.Text.RegularExpressions;

namespace CoordinateSharp
{
    public class ECEF
    {
        internal static ECEF FromGeodetic(double lat, double lon, double heightMeters) => new ECEF(lat, lon, heightMeters, true);

        private ECEF(double lat, double lon, double heightMeters, bool geodetic)
        {
            var phi = lat * Ellipsoid.Deg2Rad;
            var lambda = lon * Ellipsoid.Deg2Rad;
            var n = Ellipsoid.A / Math.Sqrt(1 - Ellipsoid.E2 * Math.Sin(phi) * Math.Sin(phi));
            X = (n + heightMeters) * Math.Cos(phi) * Math.Cos(lambda) / 1000.0;
            Y = (n + heightMeters) * Math.Cos(phi) * Math.Sin(lambda) / 1000.0;
            Z = (n * (1 - Ellipsoid.E2) + heightMeters) * Math.Sin(phi) / 1000.0;
            GeoDetic_Height = new Distance(heightMeters);
        }

        public ECEF(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
            ToGeodetic(out _, out _, out var h);
            GeoDetic_Height = new Distance(h);
        }

        /// <summary>Kilometres.</summary>
        public double X { get; }
        public double Y { get; }
        public double Z { get; }
        public Distance GeoDetic_Height { get; }

        internal void ToGeodetic(out double lat, out double lon, out double heightMeters)
        {
            var x = X * 1000.0;
            var y = Y * 1000.0;
            var z = Z * 1000.0;
            lon = Math.Atan2(y, x) * Ellipsoid.Rad2Deg;
            var p = Math.Sqrt(x * x + y * y);
            var phi = Math.Atan2(z, p * (1 - Ellipsoid.E2));
            double n = Ellipsoid.A;
            heightMeters = 0;
            for (var i = 0; i < 10; i++)
            {
                var sin = Math.Sin(phi);
                n = Ellipsoid.A / Math.Sqrt(1 - Ellipsoid.E2 * sin * sin);
                heightMeters = Math.Abs(Math.Cos(phi)) > 1e-12 ? p / Math.Cos(phi) - n : Math.Abs(z) - n * (1 - Ellipsoid.E2);
                phi = Math.Atan2(z, p * (1 - Ellipsoid.E2 * n / (n + heightMeters)));
            }
            lat = phi * Ellipsoid.Rad2Deg;
        }

        public override string ToString() =>
            Math.Round(X, 4).ToString(CultureInfo.InvariantCulture) + " km, " +
            Math.Round(Y, 4).ToString(CultureInfo.InvariantCulture) + " km, " +
            Math.Round(Z, 4).ToString(CultureInfo.InvariantCulture) + " km";

        internal static bool TryParse(string text, out ECEF ecef)
        {
            ecef = null;
            var match = Regex.Match(text.Trim(), @"^(-?\d+(?:\.\d+)?)\s*(?:km)?\s*[,\s]\s*(-?\d+(?:\.\d+)?)\s*(?:km)?\s*[,\s]\s*(-?\d+(?:\.\d+)?)\s*(?:km)?$", RegexOptions.IgnoreCase);
            if (!match.Success) return false;
            ecef = new ECEF(double.Parse(match.Groups[1].Value, CultureInfo.InvariantCulture),
                double.Parse(match.Groups[2].Value, CultureInfo.InvariantCulture),
                double.Parse(match.Groups[3].Value, CultureInfo.InvariantCulture));
            return true;
        }
    }
}

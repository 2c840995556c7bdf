// Stand-in for CoordinateSharp's WebMercator (coordinate library): spherical (EPSG:3857) easting/northing in metres, both ways.
using System;
using System.Globalization;
using System.Text.RegularExpressions;

namespace CoordinateSharp
{
    public class WebMercator
    {
        internal static WebMercator FromLatLong(double lat, double lon) =>
            new WebMercator(Ellipsoid.A * lon * Ellipsoid.Deg2Rad, Ellipsoid.A * Math.Log(Math.Tan(Math.PI / 4 + lat * Ellipsoid.Deg2Rad / 2)));

        public WebMercator(double easting, double northing)
        {
            Easting = easting;
            Northing = northing;
        }

        public double Easting { get; }
        public double Northing { get; }

        internal void ToLatLong(out double lat, out double lon)
        {
            lon = Easting / Ellipsoid.A * Ellipsoid.Rad2Deg;
            lat = (2 * Math.Atan(Math.Exp(Northing / Ellipsoid.A)) - Math.PI / 2) * Ellipsoid.Rad2Deg;
        }

        public override string ToString() =>
            Math.Round(Easting, 3).ToString(CultureInfo.InvariantCulture) + "mE " +
            Math.Round(Northing, 3).ToString(CultureInfo.InvariantCulture) + "mN";

        internal static bool TryParse(string text, out WebMercator webMercator)
        {
            webMercator = null;
            var match = Regex.Match(text.Trim(), @"^(-?\d+(?:\.\d+)?)\s*(?:m\s*E)?(?:\s*,\s*|\s+)(-?\d+(?:\.\d+)?)\s*(?:m\s*N)?$", RegexOptions.IgnoreCase);
            if (!match.Success) return false;
            var easting = double.Parse(match.Groups[1].Value, CultureInfo.InvariantCulture);
            var northing = double.Parse(match.Groups[2].Value, CultureInfo.InvariantCulture);
            var limit = Math.PI * Ellipsoid.A;
            if (Math.Abs(easting) > limit || Math.Abs(northing) > limit) return false;
            webMercator = new WebMercator(easting, northing);
            return true;
        }
    }
}

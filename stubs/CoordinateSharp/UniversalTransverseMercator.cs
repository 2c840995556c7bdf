// Stand-in for CoordinateSharp's UniversalTransverseMercator (coordinate library): a UTM grid position, its bounds check and its conversion to latitude/longitude.
using System;
using System.Globalization;
using System.Text.RegularExpressions;

namespace CoordinateSharp
{
    public class UniversalTransverseMercator
    {
        /// <summary>Grid zone given as one token, e.g. "36R" (a leading letter before the zone number is ignored).</summary>
        public UniversalTransverseMercator(string gridZone, double easting, double northing)
        {
            Easting = easting;
            Northing = northing;
            var match = Regex.Match(gridZone?.Trim() ?? string.Empty, @"^[A-Za-z]?(\d{1,2})([A-Za-z])$");
            if (!match.Success)
            {
                Out_Of_Bounds = true;
                return;
            }
            LongZone = int.Parse(match.Groups[1].Value, CultureInfo.InvariantCulture);
            LatZone = match.Groups[2].Value.ToUpperInvariant();
            Out_Of_Bounds = !IsValid();
        }

        public UniversalTransverseMercator(string latZone, int longZone, double easting, double northing)
        {
            LatZone = latZone?.ToUpperInvariant();
            LongZone = longZone;
            Easting = easting;
            Northing = northing;
            Out_Of_Bounds = !IsValid();
        }

        internal UniversalTransverseMercator(double lat, double lon)
        {
            LongZone = TransverseMercator.ZoneOf(lat, lon);
            LatZone = TransverseMercator.BandOf(lat);
            TransverseMercator.Forward(lat, lon, LongZone, out var e, out var n);
            Easting = e;
            Northing = n;
            Out_Of_Bounds = LatZone == null;
        }

        public string LatZone { get; }
        public int LongZone { get; }
        public double Easting { get; }
        public double Northing { get; }
        public bool Out_Of_Bounds { get; }

        internal bool IsNorth => string.CompareOrdinal(LatZone, "N") >= 0;

        private bool IsValid()
        {
            if (LongZone < 1 || LongZone > 60) return false;
            if (string.IsNullOrEmpty(LatZone) || TransverseMercator.Bands.IndexOf(LatZone[0]) < 0) return false;
            if (Easting < 100000 || Easting >= 900000) return false;
            if (Northing < 0 || Northing > 10000000) return false;
            return true;
        }

        public static Coordinate ConvertUTMtoLatLong(UniversalTransverseMercator utm) => ConvertUTMtoLatLong(utm, new EagerLoad());

        public static Coordinate ConvertUTMtoLatLong(UniversalTransverseMercator utm, EagerLoad eagerLoad)
        {
            if (utm == null) throw new ArgumentNullException(nameof(utm));
            if (utm.Out_Of_Bounds) throw new ArgumentOutOfRangeException(nameof(utm), "UTM coordinate is out of bounds.");
            TransverseMercator.Inverse(utm.LongZone, utm.IsNorth, utm.Easting, utm.Northing, out var lat, out var lon);
            if (lon > 180) lon -= 360;
            if (lon < -180) lon += 360;
            return new Coordinate(lat, lon, eagerLoad);
        }

        public string ToString(int decimals) =>
            LongZone + LatZone + " " + Math.Round(Easting, decimals).ToString(CultureInfo.InvariantCulture) + "mE " +
            Math.Round(Northing, decimals).ToString(CultureInfo.InvariantCulture) + "mN";

        public override string ToString() => ToString(0);

        internal static bool TryParse(string text, out UniversalTransverseMercator utm)
        {
            utm = null;
            var match = Regex.Match(text.Trim(), @"^[A-Za-z]?(\d{1,2})\s*([A-Za-z])\s+(\d+(?:\.\d+)?)\s*(?:m\s*E)?(?:\s*,\s*|\s+)(\d+(?:\.\d+)?)\s*(?:m\s*N)?$", RegexOptions.IgnoreCase);
            if (!match.Success) return false;
            var candidate = new UniversalTransverseMercator(match.Groups[2].Value, int.Parse(match.Groups[1].Value, CultureInfo.InvariantCulture),
                double.Parse(match.Groups[3].Value, CultureInfo.InvariantCulture), double.Parse(match.Groups[4].Value, CultureInfo.InvariantCulture));
            if (candidate.Out_Of_Bounds) return false;
            utm = candidate;
            return true;
        }
    }
}

// Stand-in for CoordinateSharp's Coordinate (coordinate library): a WGS84 latitude/longitude with its UTM, MGRS, ECEF and Web Mercator forms, printing and parsing.
using System;
using System.Globalization;
using System.Text.RegularExpressions;

namespace CoordinateSharp
{
    public class Coordinate
    {
        private const string Part = @"(?<h1{0}>[NSEWnsew])?\s*(?<sg{0}>-)?(?<d{0}>\d+(?:\.\d+)?)\s*[º°]?\s*(?:(?<m{0}>\d+(?:\.\d+)?)\s*['′]\s*)?(?:(?<s{0}>\d+(?:\.\d+)?)\s*[""″]\s*)?(?<h2{0}>[NSEWnsew])?";
        private static readonly Regex LatLongRegex = new Regex("^\\s*" + string.Format(Part, "a") + "\\s*[,;\\s]\\s*" + string.Format(Part, "b") + "\\s*$");

        private readonly EagerLoad _eagerLoad;

        public Coordinate() : this(0, 0, new EagerLoad())
        {
        }

        public Coordinate(double lat, double longi) : this(lat, longi, new EagerLoad())
        {
        }

        public Coordinate(double lat, double longi, EagerLoad eagerLoad)
        {
            if (lat < -90 || lat > 90) throw new ArgumentOutOfRangeException(nameof(lat), "Latitude must be between -90 and 90.");
            if (longi < -180 || longi > 180) throw new ArgumentOutOfRangeException(nameof(longi), "Longitude must be between -180 and 180.");
            _eagerLoad = eagerLoad ?? new EagerLoad();
            Latitude = new CoordinatePart(lat, CoordinateType.Lat);
            Longitude = new CoordinatePart(longi, CoordinateType.Long);
        }

        public CoordinatePart Latitude { get; }
        public CoordinatePart Longitude { get; }
        public EagerLoad EagerLoadSettings => _eagerLoad;
        public CoordinateFormatOptions FormatOptions { get; set; } = new CoordinateFormatOptions();

        /// <summary>
        /// Computed anew from the current latitude and longitude on every read, whatever the
        /// EagerLoad settings say. CoordinateSharp instead leaves UTM null when UTM_MGRS eager
        /// loading is off and the data has not been loaded.
        /// </summary>
        public UniversalTransverseMercator UTM => new UniversalTransverseMercator(Latitude.DecimalDegree, Longitude.DecimalDegree);

        public MilitaryGridReferenceSystem MGRS
        {
            get
            {
                var utm = UTM;
                return utm.Out_Of_Bounds ? null : new MilitaryGridReferenceSystem(utm);
            }
        }

        public ECEF ECEF => ECEF.FromGeodetic(Latitude.DecimalDegree, Longitude.DecimalDegree, 0);

        public WebMercator WebMercator => WebMercator.FromLatLong(Latitude.DecimalDegree, Longitude.DecimalDegree);

        public override string ToString() => ToString(FormatOptions);

        public string ToString(CoordinateFormatOptions options)
        {
            if (options.Format == CoordinateFormatType.Decimal)
                return Latitude.ToString(options) + " " + Longitude.ToString(options);
            return Latitude.ToString(options) + " " + Longitude.ToString(options);
        }

        /// <summary>
        /// This default set leaves out Cartesian and GEOREF, and the overload below has no branch
        /// for either flag, so text in those forms always fails here. CoordinateSharp's TryParse
        /// reads both forms.
        /// </summary>
        public static bool TryParse(string value, out Coordinate coordinate) =>
            TryParse(value, Allowed_Parse_Format.Lat_Long | Allowed_Parse_Format.UTM | Allowed_Parse_Format.MGRS | Allowed_Parse_Format.ECEF | Allowed_Parse_Format.Web_Mercator, out coordinate);

        public static bool TryParse(string value, Allowed_Parse_Format formats, out Coordinate coordinate)
        {
            coordinate = null;
            if (string.IsNullOrWhiteSpace(value)) return false;
            var text = value.Trim();
            var eager = new EagerLoad();

            if (formats.HasFlag(Allowed_Parse_Format.Lat_Long) && TryParseLatLong(text, out var lat, out var lon))
            {
                coordinate = new Coordinate(lat, lon, eager);
                return true;
            }
            if (formats.HasFlag(Allowed_Parse_Format.UTM) && UniversalTransverseMercator.TryParse(text, out var utm))
            {
                coordinate = UniversalTransverseMercator.ConvertUTMtoLatLong(utm, eager);
                return true;
            }
            if (formats.HasFlag(Allowed_Parse_Format.MGRS) && MilitaryGridReferenceSystem.TryParse(text, out var mgrs))
            {
                var grid = mgrs.ToUtm();
                if (grid != null && !grid.Out_Of_Bounds)
                {
                    coordinate = UniversalTransverseMercator.ConvertUTMtoLatLong(grid, eager);
                    return true;
                }
            }
            if (formats.HasFlag(Allowed_Parse_Format.ECEF) && ECEF.TryParse(text, out var ecef))
            {
                ecef.ToGeodetic(out var eLat, out var eLon, out _);
                coordinate = new Coordinate(eLat, eLon, eager);
                return true;
            }
            if (formats.HasFlag(Allowed_Parse_Format.Web_Mercator) && WebMercator.TryParse(text, out var webMercator))
            {
                webMercator.ToLatLong(out var wLat, out var wLon);
                if (wLat >= -90 && wLat <= 90 && wLon >= -180 && wLon <= 180)
                {
                    coordinate = new Coordinate(wLat, wLon, eager);
                    return true;
                }
            }
            return false;
        }

        private static bool TryParseLatLong(string text, out double lat, out double lon)
        {
            lat = lon = 0;
            var match = LatLongRegex.Match(text);
            if (!match.Success) return false;
            if (!TryPart(match, "a", out var first, out var firstHemisphere)) return false;
            if (!TryPart(match, "b", out var second, out var secondHemisphere)) return false;

            // Without hemisphere letters the first value is the latitude.
            if (firstHemisphere == 'E' || firstHemisphere == 'W' || secondHemisphere == 'N' || secondHemisphere == 'S')
            {
                (first, second) = (second, first);
            }
            lat = first;
            lon = second;
            return lat >= -90 && lat <= 90 && lon >= -180 && lon <= 180;
        }

        private static bool TryPart(Match match, string key, out double value, out char hemisphere)
        {
            value = 0;
            hemisphere = '\0';
            var h1 = match.Groups["h1" + key].Value;
            var h2 = match.Groups["h2" + key].Value;
            if (h1.Length > 0 && h2.Length > 0) return false;
            var h = (h1 + h2).ToUpperInvariant();
            if (h.Length > 0) hemisphere = h[0];
            var degrees = double.Parse(match.Groups["d" + key].Value, CultureInfo.InvariantCulture);
            var minutes = match.Groups["m" + key].Success ? double.Parse(match.Groups["m" + key].Value, CultureInfo.InvariantCulture) : 0;
            var seconds = match.Groups["s" + key].Success ? double.Parse(match.Groups["s" + key].Value, CultureInfo.InvariantCulture) : 0;
            if (minutes >= 60 || seconds >= 60) return false;
            value = degrees + minutes / 60.0 + seconds / 3600.0;
            var negative = match.Groups["sg" + key].Success;
            if (negative && hemisphere != '\0') return false;
            if (negative || hemisphere == 'S' || hemisphere == 'W') value = -value;
            return true;
        }
    }
}

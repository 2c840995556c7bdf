/*
 * Checks coordinate bounds and converts between Location objects and text such as "60.17, 24.94"
 * or "60.17 24.94". TryParseLocation splits the text, parses each part with the invariant culture
 * and validates the pair before building a Location with zero altitudes. Format writes latitude
 * then longitude in a form TryParseLocation reads back.
 */
using _Absorber.Core.Maps.Locations;
using System;
using System.Globalization;

namespace _Absorber.Core.Extensions.Locations
{
    public static class LocationExtensions
    {
        /// <summary>
        /// Comma and space both split and empty entries are dropped, so "60.17, 24.94" yields two
        /// tokens and no comma reaches the number parser.
        /// </summary>
        private static readonly char[] SplitOptions = new[] { ',', ' ' };
        private const double MaxLatitude = 90.0;
        private const double MaxLongitude = 180.0;

        public static bool IsValid(this Maps.Locations.Location location)
        {
            // Bounds are exclusive: a latitude of exactly 90 or a longitude of exactly 180 is
            // invalid, and NaN fails every comparison.
            return location.Latitude < MaxLatitude && location.Latitude > -MaxLatitude
                   && location.Longitude < MaxLongitude && location.Longitude > -MaxLongitude;
        }
        public static bool IsValidLocation(double latitude, double longitude)
        {
            return latitude < MaxLatitude && latitude > -MaxLatitude
                   && longitude < MaxLongitude && longitude > -MaxLongitude;
        }

        public static bool TryParseLocation(this string input, out Maps.Locations.Location location)
        {
            location = null;
            if (string.IsNullOrEmpty(input))
            {
                return false;
            }
            string[] splitted = input.Split(SplitOptions, StringSplitOptions.RemoveEmptyEntries);

            if (splitted.Length != 2)
            {
                return false;
            }
            // double.TryParse uses the invariant culture, so the decimal point is always '.'.
            if (!double.TryParse(splitted[0], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out var lat)
                || !double.TryParse(splitted[1], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out var lon))
            {
                return false;
            }
            // The Float style accepts NaN and Infinity text, which this range check then rejects.
            if (!IsValidLocation(lat, lon))
            {
                return false;
            }
            location = new Maps.Locations.Location()
            {
                Longitude = lon,
                Latitude = lat,
                Altitude = 0,
                RelativeAltitude = 0
            };
            return true;
        }

        public static string Format(Maps.Locations.Location location)
        {
            // Six fixed decimals, separated by a space: 60.17 and 24.94 give "60.170000
            // 24.940000".
            return string.Format(CultureInfo.InvariantCulture, "{0:F6} {1:F6}", location.Latitude, location.Longitude);
        }
    }
}

// Stand-in for CoordinateSharp's UTM projection maths (coordinate library): WGS84 transverse Mercator by the Krüger series, forward and inverse.
using System;

namespace CoordinateSharp
{
    internal static class TransverseMercator
    {
        public const double K0 = 0.9996;
        public const double FalseEasting = 500000.0;
        public const double FalseNorthingSouth = 10000000.0;

        private static readonly double N = Ellipsoid.F / (2 - Ellipsoid.F);
        private static readonly double BigA = Ellipsoid.A / (1 + N) * (1 + N * N / 4 + N * N * N * N / 64);
        private static readonly double[] Alpha =
        {
            N / 2 - 2 * N * N / 3 + 5 * N * N * N / 16,
            13 * N * N / 48 - 3 * N * N * N / 5,
            61 * N * N * N / 240
        };
        private static readonly double[] Beta =
        {
            N / 2 - 2 * N * N / 3 + 37 * N * N * N / 96,
            N * N / 48 + N * N * N / 15,
            17 * N * N * N / 480
        };
        private static readonly double[] Delta =
        {
            2 * N - 2 * N * N / 3 - 2 * N * N * N,
            7 * N * N / 3 - 8 * N * N * N / 5,
            56 * N * N * N / 15
        };

        public static double CentralMeridian(int zone) => zone * 6 - 183;

        /// <summary>Zone number of a point, with the Norway and Svalbard exceptions.</summary>
        public static int ZoneOf(double lat, double lon)
        {
            var zone = (int)Math.Floor((lon + 180) / 6) + 1;
            if (zone > 60) zone = 60;
            if (lat >= 56 && lat < 64 && lon >= 3 && lon < 12) return 32;
            if (lat >= 72 && lat < 84)
            {
                if (lon >= 0 && lon < 9) return 31;
                if (lon >= 9 && lon < 21) return 33;
                if (lon >= 21 && lon < 33) return 35;
                if (lon >= 33 && lon < 42) return 37;
            }
            return zone;
        }

        public const string Bands = "CDEFGHJKLMNPQRSTUVWX";

        public static string BandOf(double lat)
        {
            if (lat >= 84 || lat < -80) return null;
            var index = (int)Math.Floor((lat + 80) / 8);
            if (index > 19) index = 19;
            return Bands[index].ToString();
        }

        public static void Forward(double lat, double lon, int zone, out double easting, out double northing)
        {
            var phi = lat * Ellipsoid.Deg2Rad;
            var dLambda = (lon - CentralMeridian(zone)) * Ellipsoid.Deg2Rad;
            var c = 2 * Math.Sqrt(N) / (1 + N);
            var sinPhi = Math.Sin(phi);
            var t = Math.Sinh(Atanh(sinPhi) - c * Atanh(c * sinPhi));
            var xiP = Math.Atan2(t, Math.Cos(dLambda));
            var etaP = Atanh(Math.Sin(dLambda) / Math.Sqrt(1 + t * t));
            var xi = xiP;
            var eta = etaP;
            for (var j = 1; j <= 3; j++)
            {
                xi += Alpha[j - 1] * Math.Sin(2 * j * xiP) * Math.Cosh(2 * j * etaP);
                eta += Alpha[j - 1] * Math.Cos(2 * j * xiP) * Math.Sinh(2 * j * etaP);
            }
            easting = FalseEasting + K0 * BigA * eta;
            northing = K0 * BigA * xi + (lat < 0 ? FalseNorthingSouth : 0);
        }

        public static void Inverse(int zone, bool north, double easting, double northing, out double lat, out double lon)
        {
            var xi = (northing - (north ? 0 : FalseNorthingSouth)) / (K0 * BigA);
            var eta = (easting - FalseEasting) / (K0 * BigA);
            var xiP = xi;
            var etaP = eta;
            for (var j = 1; j <= 3; j++)
            {
                xiP -= Beta[j - 1] * Math.Sin(2 * j * xi) * Math.Cosh(2 * j * eta);
                etaP -= Beta[j - 1] * Math.Cos(2 * j * xi) * Math.Sinh(2 * j * eta);
            }
            var chi = Math.Asin(Math.Sin(xiP) / Math.Cosh(etaP));
            var phi = chi;
            for (var j = 1; j <= 3; j++)
                phi += Delta[j - 1] * Math.Sin(2 * j * chi);
            lat = phi * Ellipsoid.Rad2Deg;
            lon = CentralMeridian(zone) + Math.Atan2(Math.Sinh(etaP), Math.Cos(xiP)) * Ellipsoid.Rad2Deg;
        }

        private static double Atanh(double x) => 0.5 * Math.Log((1 + x) / (1 - x));
    }
}

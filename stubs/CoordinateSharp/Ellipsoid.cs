// Stand-in for CoordinateSharp's WGS84 ellipsoid constants (coordinate library): shared by the UTM, MGRS, ECEF and Web Mercator conversions.
using System;

namespace CoordinateSharp
{
    internal static class Ellipsoid
    {
        public const double A = 6378137.0;
        public const double F = 1.0 / 298.257223563;
        public static readonly double E2 = F * (2 - F);
        public const double Deg2Rad = Math.PI / 180.0;
        public const double Rad2Deg = 180.0 / Math.PI;
    }
}

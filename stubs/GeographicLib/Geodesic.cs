// Stand-in for GeographicLib's Geodesic (geodesy library): the direct geodesic problem on an ellipsoid, solved with Vincenty's series.
using System;

namespace GeographicLib
{
    public class Geodesic
    {
        public static readonly Geodesic WGS84 = new Geodesic(6378137.0, 1 / 298.257223563);

        private const double Deg = Math.PI / 180.0;

        /// <summary>
        /// No check is made on a or f here; GeographicLib's own constructor throws when the
        /// equatorial radius or the polar semi-axis is not a positive finite number.
        /// </summary>
        public Geodesic(double a, double f)
        {
            EquatorialRadius = a;
            Flattening = f;
        }

        public double EquatorialRadius { get; }
        public double Flattening { get; }

        /// <summary>
        /// From a start point, an azimuth (degrees clockwise from north) and a distance in metres,
        /// finds the end point. Returns the arc length in degrees.
        /// </summary>
        public double Direct(double lat1, double lon1, double azi1, double s12, out double lat2, out double lon2)
        {
            var a = EquatorialRadius;
            var f = Flattening;
            var b = a * (1 - f);
            var alpha1 = azi1 * Deg;
            var sinAlpha1 = Math.Sin(alpha1);
            var cosAlpha1 = Math.Cos(alpha1);

            var tanU1 = (1 - f) * Math.Tan(lat1 * Deg);
            var cosU1 = 1 / Math.Sqrt(1 + tanU1 * tanU1);
            var sinU1 = tanU1 * cosU1;
            var sigma1 = Math.Atan2(tanU1, cosAlpha1);
            var sinAlpha = cosU1 * sinAlpha1;
            var cosSqAlpha = 1 - sinAlpha * sinAlpha;
            var uSq = cosSqAlpha * (a * a - b * b) / (b * b);
            var bigA = 1 + uSq / 16384 * (4096 + uSq * (-768 + uSq * (320 - 175 * uSq)));
            var bigB = uSq / 1024 * (256 + uSq * (-128 + uSq * (74 - 47 * uSq)));

            var sigma = s12 / (b * bigA);
            double sigmaP;
            double cos2SigmaM, sinSigma, cosSigma;
            var iterations = 0;
            // This Vincenty iteration stops after 200 rounds and keeps the last sigma.
            // GeographicLib solves the direct problem with Karney's series instead, which needs no
            // iteration and is accurate to about 15 nanometres.
            do
            {
                cos2SigmaM = Math.Cos(2 * sigma1 + sigma);
                sinSigma = Math.Sin(sigma);
                cosSigma = Math.Cos(sigma);
                var deltaSigma = bigB * sinSigma * (cos2SigmaM + bigB / 4 * (cosSigma * (-1 + 2 * cos2SigmaM * cos2SigmaM) -
                    bigB / 6 * cos2SigmaM * (-3 + 4 * sinSigma * sinSigma) * (-3 + 4 * cos2SigmaM * cos2SigmaM)));
                sigmaP = sigma;
                sigma = s12 / (b * bigA) + deltaSigma;
            } while (Math.Abs(sigma - sigmaP) > 1e-12 && ++iterations < 200);

            cos2SigmaM = Math.Cos(2 * sigma1 + sigma);
            sinSigma = Math.Sin(sigma);
            cosSigma = Math.Cos(sigma);
            var tmp = sinU1 * sinSigma - cosU1 * cosSigma * cosAlpha1;
            var phi2 = Math.Atan2(sinU1 * cosSigma + cosU1 * sinSigma * cosAlpha1, (1 - f) * Math.Sqrt(sinAlpha * sinAlpha + tmp * tmp));
            var lambda = Math.Atan2(sinSigma * sinAlpha1, cosU1 * cosSigma - sinU1 * sinSigma * cosAlpha1);
            var c = f / 16 * cosSqAlpha * (4 + f * (4 - 3 * cosSqAlpha));
            var l = lambda - (1 - c) * f * sinAlpha * (sigma + c * sinSigma * (cos2SigmaM + c * cosSigma * (-1 + 2 * cos2SigmaM * cos2SigmaM)));

            lat2 = phi2 / Deg;
            lon2 = lon1 + l / Deg;
            lon2 = ((lon2 + 540) % 360 + 360) % 360 - 180;
            return sigma / Deg;
        }
    }
}

// Stand-in for the Bing Maps SDK's Microsoft.Geospatial.MercatorScale (map SDK): how much Web Mercator stretches ground distances at a latitude.
using System;

namespace Microsoft.Geospatial
{
    public static class MercatorScale
    {
        /// <summary>Scale from ground metres to Mercator metres at a Mercator Y in [-0.5, 0.5]: 1 / cos(latitude).</summary>
        public static double AtMercatorLatitude(double mercatorY) => Math.Cosh(2 * Math.PI * mercatorY);

        public static double AtLatitude(double latitudeInDegrees) => 1.0 / Math.Cos(latitudeInDegrees * Math.PI / 180.0);
    }
}

// Stand-in for Infinity Code Online Maps' OnlineMapsUtils (map plug-in): Web Mercator pixel maths with 256-pixel tiles.
using System;

public static class OnlineMapsUtils
{
    public const int tileSize = 256;
    public const double maxLatitude = 85.05112878;

    public static void LatLongToPixel(double lng, double lat, double zoom, out double px, out double py)
    {
        var size = tileSize * Math.Pow(2, zoom);
        lat = Math.Clamp(lat, -maxLatitude, maxLatitude);
        var sinLat = Math.Sin(lat * Math.PI / 180);
        px = (lng + 180) / 360 * size;
        py = (0.5 - Math.Log((1 + sinLat) / (1 - sinLat)) / (4 * Math.PI)) * size;
    }

    public static void PixelToLatLong(double px, double py, double zoom, out double lng, out double lat)
    {
        var size = tileSize * Math.Pow(2, zoom);
        lng = px / size * 360 - 180;
        var n = Math.PI - 2 * Math.PI * py / size;
        lat = 180 / Math.PI * Math.Atan(Math.Sinh(n));
    }
}

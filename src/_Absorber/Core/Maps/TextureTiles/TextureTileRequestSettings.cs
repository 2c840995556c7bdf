/*
 * Groups the settings for requesting texture tiles; Default uses EPSG 4326, transparency, a
 * resolution of 1024 and a loopback endpoint.
 */
using System;

namespace _Absorber.Core.Maps.TextureTiles
{
    public struct TextureTileRequestSettings
    {
        public static TextureTileRequestSettings Default { get; } = new()
        {
            EpsgSource = 4326,
            Transparent = true,
            Resolution = 1024,
            Endpoint = new Uri("http://127.0.0.1:8080")
        };

        public Uri Endpoint;
        public int EpsgSource;
        public bool Transparent;
        public int Resolution;
    }
}

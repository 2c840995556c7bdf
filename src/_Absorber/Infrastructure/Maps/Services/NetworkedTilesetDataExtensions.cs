using _Absorber.Core.Network.Primatives;
using Microsoft.Geospatial;
using UnityEngine;

namespace _Absorber.Infrastructure.Maps.Services
{
    public static class NetworkedTilesetDataExtensions
    {
        /// <summary>
        /// The tileset's footprint as two opposite corners (south-west, north-east) in degrees,
        /// from its latitude and longitude bounds (stored in radians). False when the tileset
        /// carries no bounds.
        /// </summary>
        public static bool TryGetBounds(this NetworkedTilesetData data, out LatLon[] bounds)
        {
            if (data.Latitude_bounds.IsDefault() || data.Longitude_bounds.IsDefault())
            {
                bounds = null;
                return false;
            }

            bounds = new[]
            {
                new LatLon(data.Latitude_bounds.minimum * Mathf.Rad2Deg, data.Longitude_bounds.minimum * Mathf.Rad2Deg),
                new LatLon(data.Latitude_bounds.maximum * Mathf.Rad2Deg, data.Longitude_bounds.maximum * Mathf.Rad2Deg)
            };
            return true;
        }
    }
}

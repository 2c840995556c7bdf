// Stand-in for the Bing Maps SDK's Microsoft.Geospatial.TileOperations (map SDK): Web Mercator tile maths between tiles, pixels and coordinates.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.Geospatial
{
    public static class TileOperations
    {
        public static TileId ToTileId(TilePosition position) => new TileId(position);

        public static TilePosition ToTilePosition(TileId tileId) => tileId.ToTilePosition();

        public static TileLevelOfDetail CalculateLevelOfDetail(TileId tileId) => tileId.LevelOfDetail;

        /// <summary>Bounds in degrees: west and east longitude, north and south latitude.</summary>
        public static void CalculateBounds(TileId tileId, out double lonWest, out double lonEast, out double latNorth, out double latSouth)
        {
            var p = tileId.ToTilePosition();
            var n = (double)(1 << p.LevelOfDetail.Value);
            lonWest = p.X / n * 360.0 - 180.0;
            lonEast = (p.X + 1) / n * 360.0 - 180.0;
            latNorth = new MercatorCoordinate(0, 0.5 - p.Y / n).ToLatLon().LatitudeInDegrees;
            latSouth = new MercatorCoordinate(0, 0.5 - (p.Y + 1) / n).ToLatLon().LatitudeInDegrees;
        }

        public static GeoBoundingBox CalculateGeoBoundingBox(TileId tileId)
        {
            CalculateBounds(tileId, out var west, out var east, out var north, out var south);
            return new GeoBoundingBox(new LatLon(south, west), new LatLon(north, east));
        }

        public static GeoBoundingBox ToGeoBoundingBox(TilePosition position) => CalculateGeoBoundingBox(position.ToTileId());

        /// <summary>The location of pixel (<paramref name="pixelX"/>, <paramref name="pixelY"/>) of a tile image of the given size; pixel 0,0 is the north-west corner.</summary>
        public static LatLon CalculateLatLongAtPixel(TileId tileId, int pixelX, int pixelY, int tileWidth, int tileHeight)
        {
            var p = tileId.ToTilePosition();
            var n = (double)(1 << p.LevelOfDetail.Value);
            var x = (p.X + (double)pixelX / tileWidth) / n - 0.5;
            var y = 0.5 - (p.Y + (double)pixelY / tileHeight) / n;
            return new MercatorCoordinate(x, y).ToLatLon();
        }

        /// <summary>Every tile at <paramref name="levelOfDetail"/> that the box touches, row by row from the north-west.</summary>
        public static IEnumerable<TileId> GetCoveredTileIds(GeoBoundingBox box, TileLevelOfDetail levelOfDetail)
        {
            var northWest = new TilePosition(levelOfDetail, new LatLon(box.MaxLatitude, box.MinLongitude));
            var southEast = new TilePosition(levelOfDetail, new LatLon(box.MinLatitude, box.MaxLongitude));
            for (var y = northWest.Y; y <= southEast.Y; y++)
            for (var x = northWest.X; x <= southEast.X; x++)
                yield return new TilePosition(levelOfDetail, x, y).ToTileId();
        }

        /// <summary>The tiles covered by the box around <paramref name="points"/>.</summary>
        public static IEnumerable<TileId> CalculateOverlappingTiles(IList<LatLon> points, TileLevelOfDetail levelOfDetail)
        {
            if (points == null || points.Count == 0) return Enumerable.Empty<TileId>();
            return GetCoveredTileIds(new GeoBoundingBoxBuilder(points).ToGeoBoundingBox(), levelOfDetail);
        }
    }
}

// Stand-in for the Bing Maps SDK's Microsoft.Geospatial.TilePosition (map SDK): a tile's X/Y at a level of detail (Web Mercator, Y from the north).
using System;

namespace Microsoft.Geospatial
{
    [Serializable]
    public struct TilePosition : IEquatable<TilePosition>
    {
        public TilePosition(TileLevelOfDetail levelOfDetail, int x, int y)
        {
            LevelOfDetail = levelOfDetail;
            X = x;
            Y = y;
        }

        /// <summary>The tile at <paramref name="levelOfDetail"/> that holds <paramref name="latLon"/>.</summary>
        public TilePosition(TileLevelOfDetail levelOfDetail, LatLon latLon)
        {
            LevelOfDetail = levelOfDetail;
            var n = 1 << levelOfDetail.Value;
            var mercator = latLon.ToMercatorCoordinate();
            X = Math.Clamp((int)Math.Floor((mercator.X + 0.5) * n), 0, n - 1);
            Y = Math.Clamp((int)Math.Floor((0.5 - mercator.Y) * n), 0, n - 1);
        }

        public TileLevelOfDetail LevelOfDetail { get; }
        public int X { get; }
        public int Y { get; }

        public TileId ToTileId() => new TileId(this);

        public bool Equals(TilePosition other) => LevelOfDetail == other.LevelOfDetail && X == other.X && Y == other.Y;
        public override bool Equals(object obj) => obj is TilePosition other && Equals(other);
        public override int GetHashCode() => HashCode.Combine(LevelOfDetail.Value, X, Y);
        public static bool operator ==(TilePosition a, TilePosition b) => a.Equals(b);
        public static bool operator !=(TilePosition a, TilePosition b) => !a.Equals(b);
        public override string ToString() => $"{LevelOfDetail.Value}/{X}/{Y}";
    }
}

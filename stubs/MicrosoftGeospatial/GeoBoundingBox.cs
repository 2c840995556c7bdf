// Stand-in for the Bing Maps SDK's Microsoft.Geospatial.GeoBoundingBox (map SDK): a latitude/longitude rectangle with its corners, tests and covered tiles.
using System;
using System.Collections.Generic;

namespace Microsoft.Geospatial
{
    [Serializable]
    public struct GeoBoundingBox : IEquatable<GeoBoundingBox>
    {
        /// <summary>Any two opposite corners.</summary>
        public GeoBoundingBox(LatLon corner, LatLon oppositeCorner)
        {
            MinLatitude = Math.Min(corner.LatitudeInDegrees, oppositeCorner.LatitudeInDegrees);
            MaxLatitude = Math.Max(corner.LatitudeInDegrees, oppositeCorner.LatitudeInDegrees);
            MinLongitude = Math.Min(corner.LongitudeInDegrees, oppositeCorner.LongitudeInDegrees);
            MaxLongitude = Math.Max(corner.LongitudeInDegrees, oppositeCorner.LongitudeInDegrees);
        }

        public double MinLatitude { get; }
        public double MaxLatitude { get; }
        public double MinLongitude { get; }
        public double MaxLongitude { get; }

        public double North => MaxLatitude;
        public double South => MinLatitude;
        public double East => MaxLongitude;
        public double West => MinLongitude;

        public LatLon TopLeft => new LatLon(MaxLatitude, MinLongitude);
        public LatLon TopRight => new LatLon(MaxLatitude, MaxLongitude);
        public LatLon BottomLeft => new LatLon(MinLatitude, MinLongitude);
        public LatLon BottomRight => new LatLon(MinLatitude, MaxLongitude);
        public LatLon NorthWest => TopLeft;
        public LatLon NorthEast => TopRight;
        public LatLon SouthWest => BottomLeft;
        public LatLon SouthEast => BottomRight;
        public LatLon Center => new LatLon((MinLatitude + MaxLatitude) / 2, (MinLongitude + MaxLongitude) / 2);

        /// <summary>Width and height in degrees.</summary>
        public double Width => MaxLongitude - MinLongitude;
        public double Height => MaxLatitude - MinLatitude;

        public IEnumerable<LatLon> Corners
        {
            get
            {
                yield return TopLeft;
                yield return TopRight;
                yield return BottomRight;
                yield return BottomLeft;
            }
        }

        public bool Contains(LatLon point) =>
            point.LatitudeInDegrees >= MinLatitude && point.LatitudeInDegrees <= MaxLatitude &&
            point.LongitudeInDegrees >= MinLongitude && point.LongitudeInDegrees <= MaxLongitude;

        public bool Contains(GeoBoundingBox other) =>
            other.MinLatitude >= MinLatitude && other.MaxLatitude <= MaxLatitude &&
            other.MinLongitude >= MinLongitude && other.MaxLongitude <= MaxLongitude;

        public bool Intersects(LatLon point) => Contains(point);

        public bool Intersects(LatLonAlt point) => Contains(point.LatLon);

        public bool Intersects(GeoBoundingBox other) =>
            other.MinLatitude <= MaxLatitude && other.MaxLatitude >= MinLatitude &&
            other.MinLongitude <= MaxLongitude && other.MaxLongitude >= MinLongitude;

        public IEnumerable<TileId> GetCoveredTileIds(TileLevelOfDetail levelOfDetail) => TileOperations.GetCoveredTileIds(this, levelOfDetail);

        public bool Equals(GeoBoundingBox other) =>
            MinLatitude.Equals(other.MinLatitude) && MaxLatitude.Equals(other.MaxLatitude) &&
            MinLongitude.Equals(other.MinLongitude) && MaxLongitude.Equals(other.MaxLongitude);
        public override bool Equals(object obj) => obj is GeoBoundingBox other && Equals(other);
        public override int GetHashCode() => HashCode.Combine(MinLatitude, MaxLatitude, MinLongitude, MaxLongitude);
        public static bool operator ==(GeoBoundingBox a, GeoBoundingBox b) => a.Equals(b);
        public static bool operator !=(GeoBoundingBox a, GeoBoundingBox b) => !a.Equals(b);
        public override string ToString() => FormattableString.Invariant($"[{MinLatitude}, {MinLongitude} .. {MaxLatitude}, {MaxLongitude}]");
    }
}

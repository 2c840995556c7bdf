// Stand-in for the Bing Maps SDK's Microsoft.Geospatial.TileId (map SDK): a tile named by its quadkey, with its neighbours, parent, children and bounds.
using System;
using System.Collections.Generic;
using System.Text;

namespace Microsoft.Geospatial
{
    [Serializable]
    public struct TileId : IEquatable<TileId>
    {
        // Quadkey digits behind a leading 1 bit pair, so every level has distinct keys.
        private readonly long _key;

        public TileId(long key)
        {
            if (key < 1) throw new ArgumentOutOfRangeException(nameof(key));
            _key = key;
        }

        internal TileId(TilePosition position)
        {
            long key = 1;
            for (var i = position.LevelOfDetail.Value; i > 0; i--)
            {
                var mask = 1 << (i - 1);
                var digit = ((position.X & mask) != 0 ? 1 : 0) + ((position.Y & mask) != 0 ? 2 : 0);
                key = key * 4 + digit;
            }
            _key = key;
        }

        public TileLevelOfDetail LevelOfDetail
        {
            get
            {
                var level = 0;
                for (var k = Key; k > 1; k >>= 2) level++;
                return new TileLevelOfDetail(level);
            }
        }

        private long Key => _key == 0 ? 1 : _key;

        /// <summary>The quadkey, one digit per level (the same text as ToString).</summary>
        public string ToKey() => ToString();

        public TilePosition ToTilePosition()
        {
            var level = LevelOfDetail.Value;
            int x = 0, y = 0;
            var k = Key;
            for (var i = 0; i < level; i++)
            {
                var digit = (int)(k & 3);
                if ((digit & 1) != 0) x |= 1 << i;
                if ((digit & 2) != 0) y |= 1 << i;
                k >>= 2;
            }
            return new TilePosition(new TileLevelOfDetail(level), x, y);
        }

        public TileId GetParent()
        {
            if (Key <= 1) throw new InvalidOperationException("The root tile has no parent.");
            return new TileId(Key >> 2);
        }

        public IEnumerable<TileId> GetChildren()
        {
            for (var digit = 0; digit < 4; digit++) yield return new TileId(Key * 4 + digit);
        }

        public TileQuadrant GetQuadrant() => (TileQuadrant)(int)(Key & 3);

        public TileId GetNorth() => Neighbour(0, -1);
        public TileId GetSouth() => Neighbour(0, 1);
        public TileId GetEast() => Neighbour(1, 0);
        public TileId GetWest() => Neighbour(-1, 0);

        private TileId Neighbour(int dx, int dy)
        {
            var p = ToTilePosition();
            var n = 1 << p.LevelOfDetail.Value;
            var x = ((p.X + dx) % n + n) % n;
            var y = Math.Clamp(p.Y + dy, 0, n - 1);
            return new TilePosition(p.LevelOfDetail, x, y).ToTileId();
        }

        /// <summary>Bounds in degrees: west and east longitude, south and north latitude.</summary>
        public void CalculateBounds(out double lonWest, out double lonEast, out double latSouth, out double latNorth)
        {
            TileOperations.CalculateBounds(this, out lonWest, out lonEast, out latNorth, out latSouth);
        }

        public LatLon CalculateCenter()
        {
            CalculateBounds(out var west, out var east, out var south, out var north);
            var p = ToTilePosition();
            var n = 1 << p.LevelOfDetail.Value;
            var centerY = 0.5 - (p.Y + 0.5) / n;
            return new LatLon(new MercatorCoordinate(0, centerY).ToLatLon().LatitudeInDegrees, (west + east) / 2);
        }

        public static TileId Parse(string quadKey)
        {
            if (quadKey == null) throw new ArgumentNullException(nameof(quadKey));
            long key = 1;
            foreach (var c in quadKey)
            {
                if (c < '0' || c > '3') throw new FormatException($"'{quadKey}' is not a quadkey.");
                key = key * 4 + (c - '0');
            }
            return new TileId(key);
        }

        public static bool TryParse(string quadKey, out TileId tileId)
        {
            try
            {
                tileId = Parse(quadKey);
                return true;
            }
            catch (Exception e) when (e is FormatException || e is ArgumentException)
            {
                tileId = default;
                return false;
            }
        }

        public bool Equals(TileId other) => Key == other.Key;
        public override bool Equals(object obj) => obj is TileId other && Equals(other);
        public override int GetHashCode() => Key.GetHashCode();
        public static bool operator ==(TileId a, TileId b) => a.Key == b.Key;
        public static bool operator !=(TileId a, TileId b) => a.Key != b.Key;

        /// <summary>The quadkey, one digit per level.</summary>
        public override string ToString()
        {
            var digits = new StringBuilder();
            for (var k = Key; k > 1; k >>= 2) digits.Insert(0, (char)('0' + (k & 3)));
            return digits.ToString();
        }
    }
}

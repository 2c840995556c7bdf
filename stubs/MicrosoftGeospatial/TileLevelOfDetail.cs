// Stand-in for the Bing Maps SDK's Microsoft.Geospatial.TileLevelOfDetail (map SDK): a tile zoom level, 1 to 23.
using System;

namespace Microsoft.Geospatial
{
    [Serializable]
    public struct TileLevelOfDetail : IEquatable<TileLevelOfDetail>, IComparable<TileLevelOfDetail>
    {
        public const short MinValue = 0;
        public const short MaxValue = 23;

        public TileLevelOfDetail(int value)
        {
            if (value < MinValue || value > MaxValue)
                throw new ArgumentOutOfRangeException(nameof(value), $"Level of detail must be between {MinValue} and {MaxValue}.");
            Value = (short)value;
        }

        public short Value { get; }

        public bool Equals(TileLevelOfDetail other) => Value == other.Value;
        public int CompareTo(TileLevelOfDetail other) => Value.CompareTo(other.Value);
        public override bool Equals(object obj) => obj is TileLevelOfDetail other && Equals(other);
        public override int GetHashCode() => Value;
        public static bool operator ==(TileLevelOfDetail a, TileLevelOfDetail b) => a.Value == b.Value;
        public static bool operator !=(TileLevelOfDetail a, TileLevelOfDetail b) => a.Value != b.Value;
        public override string ToString() => Value.ToString();
    }
}

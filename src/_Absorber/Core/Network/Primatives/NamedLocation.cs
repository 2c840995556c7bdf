/*
 * Describes a named map location with coordinates and a zoom level. The struct's own equality and
 * hash use only the name. A separate comparer compares and orders by every field.
 */
using System;
using System.Collections.Generic;
using Unity.Collections;
using Unity.Netcode;
using UnityEngine;

namespace _Absorber.Core.Network.Primatives
{
	[Serializable]
	public struct NamedLocation : IEquatable<NamedLocation>, INetworkSerializable
	{
		[Sirenix.Serialization.OdinSerialize]
		public FixedString128Bytes Name;
		public double Latitude;
		public double Longitude;
		public float Zoom;
		/// <summary>
		/// Two locations with the same name but different coordinates count as equal, and the hash
		/// agrees with this.
		/// </summary>
		public bool Equals(NamedLocation other) => Name.Equals(other.Name);

		public override int GetHashCode() => Name.GetHashCode();

		public void NetworkSerialize<T>(BufferSerializer<T> serializer) where T : IReaderWriter
		{
			serializer.SerializeValue(ref Name);
			serializer.SerializeValue(ref Latitude);
			serializer.SerializeValue(ref Longitude);
			serializer.SerializeValue(ref Zoom);
		}

		public override string ToString() => Name.ToString();
    }

    /// <summary>
    /// Compares by name, then latitude, then longitude, then zoom; the first difference decides the
    /// order.
    /// </summary>
    public class NamedLocationTrueEqualityComparer : IEqualityComparer<NamedLocation>, IComparer<NamedLocation>
    {
        /// <summary>
        /// Lazy creates the shared instance on first use, and by default it does so in a
        /// thread-safe way.
        /// </summary>
        private static readonly Lazy<NamedLocationTrueEqualityComparer> LazyDefault = new(() => new NamedLocationTrueEqualityComparer());

        public static NamedLocationTrueEqualityComparer Default => LazyDefault.Value;

        public int Compare(NamedLocation x, NamedLocation y) {
            var nameComparison = x.Name.CompareTo(y.Name);
            if (nameComparison != 0) return nameComparison;

            var latitudeComparison = x.Latitude.CompareTo(y.Latitude);
            if (latitudeComparison != 0) return latitudeComparison;

            var longitudeComparison = x.Longitude.CompareTo(y.Longitude);
            return longitudeComparison != 0 ? longitudeComparison : x.Zoom.CompareTo(y.Zoom);
        }

        public bool Equals(NamedLocation x, NamedLocation y)
        {
            return x.Name.Equals(y.Name) && x.Latitude.Equals(y.Latitude)        &&
                   x.Longitude.Equals(y.Longitude)    && x.Zoom.Equals(y.Zoom);
        }

        public int GetHashCode(NamedLocation obj)
        {
            // This hashes all four fields to match Equals above, so entries with the same name can
            // land in different hash buckets.
            return HashCode.Combine(obj.Name, obj.Latitude, obj.Longitude, obj.Zoom);
        }

        
    }
}

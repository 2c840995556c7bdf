/*
 * Value types for a feature's geometry, a type plus one coordinate, that travel over Netcode for
 * GameObjects and are read from JSON with System.Text.Json. Both structs hand-write equality,
 * hashing and text output, and NetworkSerialize writes or reads their members in a fixed order.
 * Custom converters parse the coordinate array, symbol codes and fixed-size strings. Extension
 * methods turn a position into the map's Location or a geospatial LatLonAlt.
 */
using System;
using System.Buffers;
using System.Collections.Generic;
using System.IO.Compression;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;
using _Absorber.Core.Maps.Locations;
using _Absorber.Core.Services.NatoSymbology;
using Unity.Collections;
using Unity.Netcode;
using UnityEngine;
using Debug = System.Diagnostics.Debug;

namespace _Absorber.Core.Maps.ActiveFeatures
{
    public struct ActiveFeatureGeometry : INetworkSerializable, IEquatable<ActiveFeatureGeometry>
    {
        [JsonPropertyName("type")]
        public ActiveFeatureGeometryType Type { readonly get; set; }

        [JsonPropertyName("coordinates")]
        public ActiveFeaturePosition Coordinates { readonly get; set; }

        public void NetworkSerialize<T>(BufferSerializer<T> serializer)
            where T : IReaderWriter
        {
            // SerializeValue needs a ref, which a property cannot provide, so each member is
            // copied to a local, serialized and written back. On the reading side, the write-back
            // is what stores the received value. Type goes before Coordinates, and both ends must
            // keep that order.
            ActiveFeatureGeometryType type = Type;
            serializer.SerializeValue(ref type);
            Type = type;
            ActiveFeaturePosition coordinates = Coordinates;
            serializer.SerializeValue(ref coordinates);
            Coordinates = coordinates;
        }

        public override readonly string ToString()
        {
            // Produces text such as "ActiveFeatureGeometry { Type = ..., Coordinates =
            // (lat,lon,alt) }". PrintMembers returns true, so the space before the closing brace
            // is always added.
            var builder = new StringBuilder();
            builder.Append("ActiveFeatureGeometry");
            builder.Append(" { ");
            if (PrintMembers(builder))
            {
                builder.Append(' ');
            }
            builder.Append('}');
            return builder.ToString();
        }

        private readonly bool PrintMembers(StringBuilder builder)
        {
            builder.Append("Type = ");
            builder.Append(Type.ToString());
            builder.Append(", Coordinates = ");
            builder.Append(Coordinates.ToString());
            return true;
        }

        public static bool operator !=(ActiveFeatureGeometry left, ActiveFeatureGeometry right)
        {
            return !(left == right);
        }

        public static bool operator ==(ActiveFeatureGeometry left, ActiveFeatureGeometry right)
        {
            return left.Equals(right);
        }

        public override readonly int GetHashCode()
        {
            // Mixes the two member hashes so that geometries equal under Equals hash alike.
            return EqualityComparer<ActiveFeatureGeometryType>.Default.GetHashCode(Type) * -1521134295
                + EqualityComparer<ActiveFeaturePosition>.Default.GetHashCode(Coordinates);
        }

        public override readonly bool Equals(object obj)
        {
            return obj is ActiveFeatureGeometry && Equals((ActiveFeatureGeometry)obj);
        }

        public readonly bool Equals(ActiveFeatureGeometry other)
        {
            return EqualityComparer<ActiveFeatureGeometryType>.Default.Equals(Type, other.Type)
                && EqualityComparer<ActiveFeaturePosition>.Default.Equals(Coordinates, other.Coordinates);
        }
     }
    
    /// <summary>
    /// The attribute makes System.Text.Json parse this struct through CoordinateJsonConverter
    /// wherever it appears.
    /// </summary>
    [JsonConverter(typeof(CoordinateJsonConverter))]
    public struct ActiveFeaturePosition : INetworkSerializable, IEquatable<ActiveFeaturePosition>
    {
    	public double Lat { readonly get; set; }
        public double Lon { readonly get; set; }
        public float Alt { readonly get; set; }
        /// <summary>
        /// A plain field rather than a property, so NetworkSerialize can pass it by ref directly.
        /// It records whether the source gave a third number, since an Alt of 0 alone cannot tell.
        /// </summary>
        public bool HasAlt;
        
        public void NetworkSerialize<T>(BufferSerializer<T> serializer)
            where T : IReaderWriter
        {
            // The wire order is Lat, Lon, Alt, HasAlt, and both ends must keep it.
            double lat = Lat;
            serializer.SerializeValue(ref lat);
            Lat = lat;
            double lon = Lon;
            serializer.SerializeValue(ref lon);
            Lon = lon;
            float alt = Alt;
            serializer.SerializeValue(ref alt);
            Alt = alt;
            serializer.SerializeValue(ref HasAlt);
        }

        public override int GetHashCode()
        {
            // HasAlt is left out of the hash. Two positions that differ only in HasAlt are unequal
            // yet share a hash, which still keeps equal values hashing alike.
            return HashCode.Combine(Lat, Lon, Alt);
        }

        public override string ToString()
        {
            // Prints latitude first, for example (20.25,10.5,0), and omits HasAlt.
            return $"({Lat},{Lon},{Alt})";
        }

        private readonly bool PrintMembers(StringBuilder builder)
        {
            builder.Append("Lat = ");
            builder.Append(Lat.ToString());
            builder.Append(", Lon = ");
            builder.Append(Lon.ToString());
            builder.Append(", Alt = ");
            builder.Append(Alt.ToString());
            builder.Append(", HasAlt = ");
            builder.Append(HasAlt.ToString());
            return true;
        }
        
        public static bool operator !=(ActiveFeaturePosition left, ActiveFeaturePosition right)
        {
            return !(left == right);
        }

        public static bool operator ==(ActiveFeaturePosition left, ActiveFeaturePosition right)
        {
            return left.Equals(right);
        }

        public override readonly bool Equals(object obj)
        {
            return obj is ActiveFeaturePosition && Equals((ActiveFeaturePosition)obj);
        }

        public readonly bool Equals(ActiveFeaturePosition other)
        {
            return EqualityComparer<double>.Default.Equals(Lat, other.Lat)
                && EqualityComparer<double>.Default.Equals(Lon, other.Lon)
                && EqualityComparer<float>.Default.Equals(Alt, other.Alt)
                && EqualityComparer<bool>.Default.Equals(HasAlt, other.HasAlt); 
        }
    }

    public static class ActiveFeaturePositionExtensions
    {
        public static Location ToLocation(this ActiveFeaturePosition pos)
        {
            // HasAlt is dropped, so a position without altitude becomes a Location at altitude 0.
            return new Location
            {
                Latitude = pos.Lat,
                Longitude = pos.Lon,
                Altitude = pos.Alt
            };
        }

        public static Microsoft.Geospatial.LatLonAlt ToGeoLatLonAlt(this ActiveFeaturePosition pos)
        {
            return new Microsoft.Geospatial.LatLonAlt(pos.Lat, pos.Lon, pos.Alt);
        }
    }
    
	internal class SymbolIdCodeConverter : JsonConverter<SymbolIdentificationCode>
	{
		public override SymbolIdentificationCode Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
		{
			// Any exception while building the code from the JSON string yields the default
			// SymbolIdentificationCode instead of failing the whole document.
			try { return new SymbolIdentificationCode(reader.GetString()); } 
			catch (Exception) { return default; }
		}
		public override void Write(Utf8JsonWriter writer, SymbolIdentificationCode value, JsonSerializerOptions options)
		{
			throw new NotImplementedException();
		}
	}
	
	internal class CoordinateJsonConverter : JsonConverter<ActiveFeaturePosition>
	{
		/// <summary>
		/// Coordinates are read longitude first. For example, [10.5, 20.25] gives Lon 10.5, Lat
		/// 20.25 and HasAlt false, while [10.5, 20.25, 30] also sets Alt to 30 and HasAlt to true.
		/// </summary>
		public override ActiveFeaturePosition Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
        {
            if (reader.TokenType != JsonTokenType.StartArray)
                throw new JsonException("The coordinate entry for a feature was mis-formatted!");
			// Depth of the opening bracket, checked at the end so the reader stops on the matching
			// closing bracket, as System.Text.Json requires of a converter.
			var preCount = reader.CurrentDepth;
			reader.Read();
			int pointPos = 0;
			var result = new ActiveFeaturePosition();
			bool hasAlt = false;
			// Counts open brackets so nested arrays are walked through to the outer end; numbers
			// are taken only until the first array closes, and only the first three count.
			int dimensionality = 1;
			while (dimensionality > 0)
            {
	            // Only number tokens advance pointPos, so other tokens are skipped: ["a", 1, 2]
	            // reads Lon 1 and Lat 2. A fourth number, as in [1, 2, 3, 4], is ignored.
	            if (pointPos < 3 && reader.TokenType == JsonTokenType.Number)
	            {
		            switch (pointPos)
		            {
			            case 1: result.Lat = reader.GetDouble(); break;
			            case 0: result.Lon = reader.GetDouble(); break;
			            // The double is narrowed to float, so the altitude keeps only float
			            // precision.
			            case 2: result.Alt = (float)reader.GetDouble(); hasAlt = true; break;
			            default: throw new JsonException("The coordinate entry for a feature was mis-formatted!"); 
		            }
		            ++pointPos;
	            }

	            // For example, in [[1, 2], [3, 4]] the inner opening bracket raises the count to
	            // 2, and 1 and 2 become Lon and Lat. The first close sets pointPos to 3, so 3 and
	            // 4 are passed over, and the outer close brings the count to 0.
	            if (reader.TokenType == JsonTokenType.EndArray)
	            {
		            --dimensionality;
		            pointPos = 3;
		            // Breaking before the final Read leaves the reader on the outer EndArray
		            // rather than moving past it.
		            if (dimensionality == 0) break;
				}
				if (reader.TokenType == JsonTokenType.StartArray) ++dimensionality;
				reader.Read();
            }

			// Any mismatch throws a JsonException naming the expected and actual depth and token.
			if (preCount != reader.CurrentDepth || reader.TokenType != JsonTokenType.EndArray)
				throw new JsonException($"The coordinate entry for a feature was mis-formatted! Expected depth {preCount} on state {JsonTokenType.EndArray}, but was {reader.CurrentDepth} on state {reader.TokenType}");
			result.HasAlt = hasAlt;
			return result;
        }
		public override void Write(Utf8JsonWriter writer, ActiveFeaturePosition value, JsonSerializerOptions options)
		{
			throw new NotImplementedException();
		}
	}
	
	internal class FixedString64Converter : JsonConverter<FixedString64Bytes>
	{
		public override FixedString64Bytes Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
		{
			// Relies on the implicit conversion from string to FixedString64Bytes.
			return reader.GetString();
		}
		public override void Write(Utf8JsonWriter writer, FixedString64Bytes value, JsonSerializerOptions options)
		{
			throw new NotImplementedException();
		}
	}
}

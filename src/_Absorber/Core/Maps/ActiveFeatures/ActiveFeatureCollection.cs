/*
 * Reads a JSON feature collection from a stream into ActiveFeature structs and lets each struct be
 * sent through Unity Netcode. FromStream runs System.Text.Json on a thread pool thread with one
 * shared option set (enum, coordinate, symbol code and fixed-string converters), then returns to
 * the caller's context. After each ActiveFeature is read from JSON, OnDeserialized gives it an
 * ActiveFeatureId derived from the hash of its properties. For network transfer each struct reads
 * or writes its fields in a fixed order, so sender and receiver must follow the same sequence.
 * ActiveFeature equality rests on the properties id alone, while ActiveFeatureProperties compares
 * all four fields.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Threading;
using _Absorber.Core.Services.NatoSymbology;
using Cysharp.Threading.Tasks;
using JetBrains.Annotations;
using Unity.Collections;
using UnityEngine;
using Unity.Netcode;

namespace _Absorber.Core.Maps.ActiveFeatures
{
    /// <summary>
    /// The object representation of a serialized Active Feature Collection
    /// </summary>
    [PublicAPI]
    public class ActiveFeatureCollection
    {
        /// <summary>
        /// Maps the JSON "features" array, which System.Text.Json fills with a list for an
        /// IEnumerable property; the property stays null when the key is absent.
        /// </summary>
        [JsonPropertyName("features")]
        public IEnumerable<ActiveFeature> Features { get; set; }
    }
    
    
    [PublicAPI]
    public static class ActiveFeatureCollectionExtensions
    {
        /// <summary>
        /// Every call returns the same instance, built on first access, so System.Text.Json can
        /// reuse its cached converter metadata between calls.
        /// </summary>
        static JsonSerializerOptions options => OptionsLazy.Value;
        /// <summary>
        /// Lazy delays building until first use and, in its default thread-safe mode, builds the
        /// options only once even if several threads ask at the same time.
        /// </summary>
        static readonly Lazy<JsonSerializerOptions> OptionsLazy = new Lazy<JsonSerializerOptions>(() =>
        {
            var opt = new JsonSerializerOptions();
            // Enums map to and from their names in camelCase, so a member named LineString appears
            // as "lineString".
            opt.Converters.Add(new JsonStringEnumConverter(JsonNamingPolicy.CamelCase));
            // Converters for types the serializer cannot map by itself; a [JsonConverter]
            // attribute on a property takes precedence over this list.
            opt.Converters.Add(new CoordinateJsonConverter());
            opt.Converters.Add(new SymbolIdCodeConverter());
            opt.Converters.Add(new FixedString64Converter());
            return opt;
        });
        
        /// <summary>
        /// Parses the HTTP stream into the data structure and returns the data
        /// </summary>
        /// <param name="httpStream"> The http stream to parse</param>
        /// <param name="token"> Cancellation token to stop operation </param>
        public static async UniTask<ActiveFeatureCollection> FromStream(Stream httpStream, CancellationToken token = default)
        {
            // Disposing this when the method ends switches back to the synchronization context
            // that was current on entry, so the caller resumes on its original thread.
            await using var _ = UniTask.ReturnToCurrentSynchronizationContext();
            // Everything after this line runs on a thread pool thread, so JSON parsing does not
            // block the calling thread.
            await UniTask.SwitchToThreadPool();
            // A cancelled token ends the read with an OperationCanceledException, and an empty or
            // malformed body throws a JsonException to the caller; a literal JSON null returns
            // null.
            return await JsonSerializer.DeserializeAsync<ActiveFeatureCollection>(httpStream, options, token);
        }
    }
    
    /// <summary>
    /// An Active Feature object.
    /// </summary>
    [PublicAPI]
    public struct ActiveFeature : INetworkSerializable, IEquatable<ActiveFeature>, IJsonOnDeserialized
    {
        [JsonPropertyName("type")]
        public ActiveFeatureType Type { readonly get; set; }
        [JsonPropertyName("properties")]
        public ActiveFeatureProperties Properties { readonly get; set; }
        [JsonPropertyName("geometry")]
        public ActiveFeatureGeometry Geometry { readonly get; set; }

        /// <summary>
        /// Internally-generated Guid for safe network serialization
        /// </summary>
        [JsonIgnore]
        public ActiveFeatureId Id { get => _id; }

        /// <summary>
        /// Not bound from JSON; it is assigned after deserialization and sent with the struct over
        /// the network.
        /// </summary>
        [JsonIgnore]
        ActiveFeatureId _id;

        /// <summary>
        /// A nonzero Guid counts as already assigned and is kept; a zero one is replaced with a
        /// value derived from the properties.
        /// </summary>
        void CreateIdOnDeserialize()
        {
            if (_id.Guid != default)
                return;
            
            // The hash combines all four property fields, so changing a field later leaves the
            // stored id unchanged and no longer matching the new hash.
            _id = new ActiveFeatureId(Properties.GetHashCode());
        }

        /// <summary>
        /// Netcode calls this for both writing and reading; properties cannot be passed by ref, so
        /// each one is copied to a local, serialized and assigned back, which stores the received
        /// value on a read and changes nothing on a write.
        /// </summary>
        public void NetworkSerialize<T>(BufferSerializer<T> serializer) where T : IReaderWriter
        {
            var type = Type;
            serializer.SerializeValue(ref type);
            Type = type;
            
            var properties = Properties;
            serializer.SerializeValue(ref properties);
            Properties = properties;
            
            var geometry = Geometry;
            serializer.SerializeValue(ref geometry);
            Geometry = geometry;
            
            // The id is carried as it is, so the receiver keeps the sender's id instead of
            // recomputing it; System.HashCode.Combine results are not guaranteed to match across
            // processes.
            serializer.SerializeValue(ref _id);
        }

        /// <summary>
        /// Two features with the same properties id but different geometry or name count as equal,
        /// so a HashSet keeps only one of them.
        /// </summary>
        public bool Equals(ActiveFeature other)
        {
            // Equality and the hash both use only the property id.
            return Properties.Id.Equals(other.Properties.Id);
        }

        public override bool Equals(object obj)
        {
            // A boxed ActiveFeature goes through the typed overload; null or any other type gives
            // false.
            return obj is ActiveFeature other && Equals(other);
        }

        public override int GetHashCode()
        {
            return Properties.Id.GetHashCode();
        }
        
        public override string ToString()
        {
            return $"{Properties}, {Geometry}";
        }

        /// <summary>
        /// System.Text.Json calls this after all properties are filled, so Properties is already
        /// set when the id is derived.
        /// </summary>
        public void OnDeserialized()
        {
            CreateIdOnDeserialize();
        }
    }

    /// <summary>
    /// Wraps a single int, and equality, hashing, text and network form all use only that int; the
    /// default value holds 0.
    /// </summary>
    [PublicAPI]
    public struct ActiveFeatureId : INetworkSerializable, IEquatable<ActiveFeatureId>
    {
        public ActiveFeatureId(int guid)
        {
            _guid = guid;
        }

        int _guid;

        /// <summary>
        /// 0 marks an id that ActiveFeature has not yet assigned.
        /// </summary>
        public int Guid => _guid;

        public void NetworkSerialize<T>(BufferSerializer<T> serializer) where T : IReaderWriter
        {
            // Sent as a single int, so a read replaces the whole id.
            serializer.SerializeValue(ref _guid);
        }

        public bool Equals(ActiveFeatureId other)
        {
            return other.Guid == _guid;
        }

        public override readonly int GetHashCode()
        {
            return _guid;
        }

        /// <summary>
        /// Id 42 gives "ActiveFeatureId { Guid = 42 }"; PrintMembers returns true, so a space
        /// always comes before the closing brace.
        /// </summary>
        public override string ToString()
        {
            var builder = new System.Text.StringBuilder();
            builder.Append(nameof(ActiveFeatureId));
            builder.Append(" { ");
            if (PrintMembers(builder))
                builder.Append(' ');
            builder.Append('}');
            return builder.ToString();
        }

        private bool PrintMembers(System.Text.StringBuilder builder)
        {
            builder.Append("Guid = ");
            builder.Append(Guid.ToString());
            return true;
        }

        /// <summary>
        /// Both operators go through Equals, so they compare only the int.
        /// </summary>
        public static bool operator !=(ActiveFeatureId left, ActiveFeatureId right)
        {
            return !(left == right);
        }
        public static bool operator ==(ActiveFeatureId left, ActiveFeatureId right)
        {
            return left.Equals(right);
        }

        public override readonly bool Equals(object obj)
        {
            return obj is ActiveFeatureId other && Equals(other);
        }
    }

    /// <summary>
    /// The text fields are 64-byte fixed strings, so their length is capped; the converter named on
    /// each property turns JSON strings into these types.
    /// </summary>
    [PublicAPI]
    public struct ActiveFeatureProperties : INetworkSerializable, IEquatable<ActiveFeatureProperties>
    {
        [JsonPropertyName("id")]
        [JsonConverter(typeof(FixedString64Converter))] 
        public FixedString64Bytes Id { readonly get; set; }
        [JsonPropertyName("name")]
        [JsonConverter(typeof(FixedString64Converter))] 
        public FixedString64Bytes Name { readonly get; set; }
        [JsonPropertyName("desc")]
        [JsonConverter(typeof(FixedString64Converter))] 
        public FixedString64Bytes Description { readonly get; set; }
        [JsonPropertyName("sidc")]
        [JsonConverter(typeof(SymbolIdCodeConverter))] 
        public SymbolIdentificationCode Sidc { readonly get; set; }

        /// <summary>
        /// Uses the same copy, serialize and assign-back pattern as ActiveFeature, in the order id,
        /// name, description, sidc, which both ends must share.
        /// </summary>
        public void NetworkSerialize<T>(BufferSerializer<T> serializer) where T : IReaderWriter
        {
            var id = Id;
            serializer.SerializeValue(ref id);
            Id = id;
            
            var name = Name;
            serializer.SerializeValue(ref name);
            Name = name;
            
            var description = Description;
            serializer.SerializeValue(ref description);
            Description = description;
            
            var sidc = Sidc;
            serializer.SerializeValue(ref sidc);
            Sidc = sidc;
        }

        /// <summary>
        /// Combines the same four fields that Equals compares, so equal values always produce equal
        /// hashes.
        /// </summary>
        public override int GetHashCode()
        {
            return System.HashCode.Combine(Id, Name, Description, Sidc);
        }
        /// <summary>
        /// Id "a1", Name "Alpha" and an empty Description give "ActiveFeatureProperties { Id = a1,
        /// Name = Alpha, Description = , Sidc = " followed by the Sidc text and " }".
        /// </summary>
        public override readonly string ToString()
        {
            var builder = new System.Text.StringBuilder();
            builder.Append(nameof(ActiveFeatureProperties));
            builder.Append(" { ");
            if (PrintMembers(builder))
                builder.Append(' ');
            builder.Append('}');
            return builder.ToString();
        }

        private readonly bool PrintMembers(System.Text.StringBuilder builder)
        {
            builder.Append("Id = ");
            builder.Append(Id.ToString());
            builder.Append(", Name = ");
            builder.Append(Name.ToString());
            builder.Append(", Description = ");
            builder.Append(Description.ToString());
            builder.Append(", Sidc = ");
            builder.Append(Sidc.ToString());
            return true;
        }
        public static bool operator !=(ActiveFeatureProperties left, ActiveFeatureProperties right)
        {
            return !(left == right);
        }
        public static bool operator ==(ActiveFeatureProperties left, ActiveFeatureProperties right)
        {
            return left.Equals(right);
        }

        public override readonly bool Equals(object obj)
        {
            // A type test followed by an unboxing cast; null or any other type gives false.
            return obj is ActiveFeatureProperties && Equals((ActiveFeatureProperties)obj);
        }
        /// <summary>
        /// All four fields must match under their default equality comparers.
        /// </summary>
        public readonly bool Equals(ActiveFeatureProperties other)
        {
            return EqualityComparer<FixedString64Bytes>.Default.Equals(Id, other.Id)
                   && EqualityComparer<FixedString64Bytes>.Default.Equals(Name, other.Name)
                   && EqualityComparer<FixedString64Bytes>.Default.Equals(Description, other.Description)
                   && EqualityComparer<SymbolIdentificationCode>.Default.Equals(Sidc, other.Sidc);
        }
    }
}

namespace _Absorber.Core.Maps.Absorber {
    using System = global::System;

    #pragma warning disable 108 // Hides inherited member.
    #pragma warning disable 114 // Hides inherited member.
    #pragma warning disable 472
    #pragma warning disable 628
    #pragma warning disable 108 // Some objects hide inherited ToString() method using 'new'
    #pragma warning disable 3016

    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "9.10.13.0 (Newtonsoft.Json v9.0.0.0)")]
    public class Properties : global::MemoryPack.IMemoryPackable<Properties>, MemoryPack.IMemoryPackFormatterRegister
    {
        [global::Newtonsoft.Json.JsonProperty("maximum", Required = global::Newtonsoft.Json.Required.Always)]
        public double Maximum { get; set; } = default!;

        [global::Newtonsoft.Json.JsonProperty("minimum", Required = global::Newtonsoft.Json.Required.Always)]
        public double Minimum { get; set; } = default!;

        [global::MemoryPack.MemoryPackIgnore]
        [global::Newtonsoft.Json.JsonProperty("extras", Required = global::Newtonsoft.Json.Required.DisallowNull, NullValueHandling = global::Newtonsoft.Json.NullValueHandling.Ignore)]
        public global::Newtonsoft.Json.Linq.JObject? Extras { get; set; }

        [global::Newtonsoft.Json.JsonProperty("extensions", Required = global::Newtonsoft.Json.Required.DisallowNull, NullValueHandling = global::Newtonsoft.Json.NullValueHandling.Ignore)]
        public System.Collections.Generic.Dictionary<string, global::Newtonsoft.Json.Linq.JObject?>? Extensions = new System.Collections.Generic.Dictionary<string, global::Newtonsoft.Json.Linq.JObject?>();

        public string ToJson() {
            return Newtonsoft.Json.JsonConvert.SerializeObject(this);
        }

        public static Properties? FromJson(string data) {
            return Newtonsoft.Json.JsonConvert.DeserializeObject<Properties>(data);
        }

        static Properties()
        {
            RegisterFormatter();
        }

        [global::MemoryPack.Internal.Preserve]
        public static void RegisterFormatter()
        {
            if (!global::MemoryPack.MemoryPackFormatterProvider.IsRegistered<Properties>())
            {
                global::MemoryPack.MemoryPackFormatterProvider.Register(new PropertiesFormatter());
            }
            if (!global::MemoryPack.MemoryPackFormatterProvider.IsRegistered<Properties[]>())
            {
                global::MemoryPack.MemoryPackFormatterProvider.Register(new global::MemoryPack.Formatters.ArrayFormatter<Properties>());
            }
            if (!global::MemoryPack.MemoryPackFormatterProvider.IsRegistered<global::System.Collections.Generic.Dictionary<string, global::Newtonsoft.Json.Linq.JObject?>>())
            {
                global::MemoryPack.MemoryPackFormatterProvider.Register(new global::MemoryPack.Formatters.DictionaryFormatter<string, global::Newtonsoft.Json.Linq.JObject?>());
            }
        }

        /// <summary>Serializes Maximum -> 0, Minimum -> 1, Extensions -> 2</summary>
        [global::MemoryPack.Internal.Preserve]
        public static void Serialize<TBufferWriter>(ref global::MemoryPack.MemoryPackWriter<TBufferWriter> writer, scoped ref Properties? value) where TBufferWriter : System.Buffers.IBufferWriter<byte>
        {
            if (value == null)
            {
                writer.WriteNullObjectHeader();
                return;
            }
            writer.WriteUnmanagedWithObjectHeader(3, (System.Double)value.Maximum, (System.Double)value.Minimum);
            writer.WriteValue(value.Extensions);
        }

        /// <summary>Deserializes Maximum -> 0, Minimum -> 1, Extensions -> 2</summary>
        [global::MemoryPack.Internal.Preserve]
        public static void Deserialize(ref global::MemoryPack.MemoryPackReader reader, scoped ref Properties? value)
        {
            if (!reader.TryReadObjectHeader(out var count))
            {
                value = null;
                return;
            }
            
            System.Double __Maximum;
            System.Double __Minimum;
            System.Collections.Generic.Dictionary<string, global::Newtonsoft.Json.Linq.JObject?>? __Extensions;
            if (count == 3 && value == null)
            {
                reader.ReadUnmanaged(out __Maximum, out __Minimum);
                __Extensions = reader.ReadValue<System.Collections.Generic.Dictionary<string, global::Newtonsoft.Json.Linq.JObject?>?>();
            }
            else
            {
                if (count > 3)
                {
                    global::MemoryPack.MemoryPackSerializationException.ThrowInvalidPropertyCount(typeof(Properties), 3, count);
                    return;
                }
                if (value == null)
                {
                    __Maximum = default;
                    __Minimum = default;
                    __Extensions = default;
                }
                else
                {
                    __Maximum = value.Maximum;
                    __Minimum = value.Minimum;
                    __Extensions = value.Extensions;
                }
                if (count != 0)
                {
                    reader.ReadUnmanaged(out __Maximum);
                    if (count != 1)
                    {
                        reader.ReadUnmanaged(out __Minimum);
                        if (count != 2)
                        {
                            reader.ReadValue(ref __Extensions);
                        }
                    }
                }
            }
            if (value == null)
            {
                value = new Properties() { Maximum = __Maximum, Minimum = __Minimum, Extensions = __Extensions };
            }
            else
            {
                value.Maximum = __Maximum;
                value.Minimum = __Minimum;
                value.Extensions = __Extensions;
            }
        }

        [global::MemoryPack.Internal.Preserve]
        sealed class PropertiesFormatter : global::MemoryPack.MemoryPackFormatter<Properties>
        {
            [global::MemoryPack.Internal.Preserve]
            public override void Serialize<TBufferWriter>(ref global::MemoryPack.MemoryPackWriter<TBufferWriter> writer, scoped ref Properties? value)
                => Properties.Serialize(ref writer, ref value);
        
            [global::MemoryPack.Internal.Preserve]
            public override void Deserialize(ref global::MemoryPack.MemoryPackReader reader, scoped ref Properties? value)
                => Properties.Deserialize(ref reader, ref value);
        }
    }

    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "9.10.13.0 (Newtonsoft.Json v9.0.0.0)")]
    public class BoundingVolume : global::MemoryPack.IMemoryPackable<BoundingVolume>, MemoryPack.IMemoryPackFormatterRegister
    {
        [global::Newtonsoft.Json.JsonProperty("box", Required = global::Newtonsoft.Json.Required.DisallowNull, NullValueHandling = global::Newtonsoft.Json.NullValueHandling.Ignore)]
        public System.Collections.Generic.List<double>? Box = new System.Collections.Generic.List<double>();

        [global::Newtonsoft.Json.JsonProperty("region", Required = global::Newtonsoft.Json.Required.DisallowNull, NullValueHandling = global::Newtonsoft.Json.NullValueHandling.Ignore)]
        public System.Collections.Generic.List<double>? Region = new System.Collections.Generic.List<double>();

        [global::Newtonsoft.Json.JsonProperty("sphere", Required = global::Newtonsoft.Json.Required.DisallowNull, NullValueHandling = global::Newtonsoft.Json.NullValueHandling.Ignore)]
        public System.Collections.Generic.List<double>? Sphere = new System.Collections.Generic.List<double>();

        [global::MemoryPack.MemoryPackIgnore]
        [global::Newtonsoft.Json.JsonProperty("extras", Required = global::Newtonsoft.Json.Required.DisallowNull, NullValueHandling = global::Newtonsoft.Json.NullValueHandling.Ignore)]
        public global::Newtonsoft.Json.Linq.JObject? Extras { get; set; }

        [global::Newtonsoft.Json.JsonProperty("extensions", Required = global::Newtonsoft.Json.Required.DisallowNull, NullValueHandling = global::Newtonsoft.Json.NullValueHandling.Ignore)]
        public System.Collections.Generic.Dictionary<string, global::Newtonsoft.Json.Linq.JObject?>? Extensions = new System.Collections.Generic.Dictionary<string, global::Newtonsoft.Json.Linq.JObject?>();

        public string ToJson() {
            return Newtonsoft.Json.JsonConvert.SerializeObject(this);
        }

        private static readonly double rMajor = 6378137;

        private static readonly double e2 = 0.006694379990137799;

        public double[] ToEcef() {
            if (Box.Count > 0) {
                return this.Box.ToArray()[..3];
            } else if (Sphere.Count > 0) {
                return this.Sphere.ToArray()[..3];
            } else if (Region.Count > 0) {
                return LLAToEcef(ToLatLonAlt(Region));
            }
            return new double[3];
        }

        public static double[] ToLatLonAlt(System.Collections.Generic.List<double> input) {
            // Region is an area described by west, south, east, north, min.height, max.height.
            double w = input[0], e = input[2];
            if (e < w) {
                e += System.Math.PI * 2; // Crosses the wrapping point
            }
            double centerLongitude = (w + e) / 2d;
            double n = input[3], s = input[1];
            double centerLatitude = (n + s) / 2d;
            double minHeight = input[4], maxHeight = input[5];
            double centerAlt = (minHeight + maxHeight) / 2d;
            if (centerLatitude <= -System.Math.PI || centerLatitude >= System.Math.PI) {
                centerLatitude = ((centerLatitude + System.Math.PI) % System.Math.PI) * 2 - System.Math.PI;
            }
            return new[] {
                centerLatitude,
                centerLongitude,
                centerAlt
            };
        }

        public static double[] LLAToEcef(double[] lla) {
            return LLAToECEF(lla[0], lla[1], lla[2]);
        }

        public static double[] LLAToECEF(double lat, double lon, double alt) {
            // WGS84 constants
            // http://en.wikipedia.org/wiki/World_Geodetic_System
            double[] ecef = new double[3];
            double v = rMajor / System.Math.Sqrt(1 - e2 * System.Math.Sin(lat)*System.Math.Sin(lat));
            ecef[0] = (v + alt) * System.Math.Cos(lat) * System.Math.Cos(lon);
            ecef[1] = (v + alt) * System.Math.Cos(lat) * System.Math.Sin(lon);
            ecef[2] = (v * (1 - e2) + alt) * System.Math.Sin(lat);
            return ecef;
        }


        public static BoundingVolume? FromJson(string data) {
            return Newtonsoft.Json.JsonConvert.DeserializeObject<BoundingVolume>(data);
        }

        static BoundingVolume()
        {
            RegisterFormatter();
        }

        [global::MemoryPack.Internal.Preserve]
        public static void RegisterFormatter()
        {
            if (!global::MemoryPack.MemoryPackFormatterProvider.IsRegistered<BoundingVolume>())
            {
                global::MemoryPack.MemoryPackFormatterProvider.Register(new BoundingVolumeFormatter());
            }
            if (!global::MemoryPack.MemoryPackFormatterProvider.IsRegistered<BoundingVolume[]>())
            {
                global::MemoryPack.MemoryPackFormatterProvider.Register(new global::MemoryPack.Formatters.ArrayFormatter<BoundingVolume>());
            }
            if (!global::MemoryPack.MemoryPackFormatterProvider.IsRegistered<System.Collections.Generic.List<double>>())
            {
                global::MemoryPack.MemoryPackFormatterProvider.Register(new global::MemoryPack.Formatters.ListFormatter<double>());
            }
            if (!global::MemoryPack.MemoryPackFormatterProvider.IsRegistered<System.Collections.Generic.Dictionary<string, global::Newtonsoft.Json.Linq.JObject?>>())
            {
                global::MemoryPack.MemoryPackFormatterProvider.Register(new global::MemoryPack.Formatters.DictionaryFormatter<string, global::Newtonsoft.Json.Linq.JObject?>());
            }
        }

        /// <summary>SerializesBox -> 0, Region -> 1, Sphere -> 2, Extensions -> 3</summary>
        [global::MemoryPack.Internal.Preserve]
        public static void Serialize<TBufferWriter>(ref global::MemoryPack.MemoryPackWriter<TBufferWriter> writer, scoped ref BoundingVolume? value) where TBufferWriter : System.Buffers.IBufferWriter<byte>
        {
            if (value == null)
            {
                writer.WriteNullObjectHeader();
                return;
            }
            writer.WriteObjectHeader(4);
            writer.WriteValue(value.Box);
            writer.WriteValue(value.Region);
            writer.WriteValue(value.Sphere);
            writer.WriteValue(value.Extensions);
        }

        /// <summary>Deserializes Box -> 0, Region -> 1, Sphere -> 2, Extensions -> 3</summary>
        [global::MemoryPack.Internal.Preserve]
        public static void Deserialize(ref global::MemoryPack.MemoryPackReader reader, scoped ref BoundingVolume? value)
        {
            if (!reader.TryReadObjectHeader(out var count))
            {
                value = null;
                return;
            }
            
            System.Collections.Generic.List<double>? __Box;
            System.Collections.Generic.List<double>? __Region;
            System.Collections.Generic.List<double>? __Sphere;
            System.Collections.Generic.Dictionary<string, global::Newtonsoft.Json.Linq.JObject?>? __Extensions;
            if (count == 4 && value == null)
            {
                __Box = reader.ReadValue<System.Collections.Generic.List<double>?>();
                __Region = reader.ReadValue<System.Collections.Generic.List<double>?>();
                __Sphere = reader.ReadValue<System.Collections.Generic.List<double>?>();
                __Extensions = reader.ReadValue<System.Collections.Generic.Dictionary<string, global::Newtonsoft.Json.Linq.JObject?>?>();
            }
            else
            {
                if (count > 4)
                {
                    global::MemoryPack.MemoryPackSerializationException.ThrowInvalidPropertyCount(typeof(BoundingVolume), 4, count);
                    return;
                }
                if (value == null)
                {
                    __Box = default;
                    __Region = default;
                    __Sphere = default;
                    __Extensions = default;
                }
                else
                {
                    __Box = value.Box;
                    __Region = value.Region;
                    __Sphere = value.Sphere;
                    __Extensions = value.Extensions;
                }
                if (count != 0)
                {
                    reader.ReadValue(ref __Box);
                    if (count != 1)
                    {
                        reader.ReadValue(ref __Region);
                        if (count != 2)
                        {
                            reader.ReadValue(ref __Sphere);
                            if (count != 3)
                            {
                                reader.ReadValue(ref __Extensions);
                            }
                        }
                    }
                }
            }
            if (value == null)
            {
                value = new BoundingVolume() { Box = __Box, Region = __Region, Sphere = __Sphere, Extensions = __Extensions };
            }
            else
            {
                value.Box = __Box;
                value.Region = __Region;
                value.Sphere = __Sphere;
                value.Extensions = __Extensions;
            }
        }

        [global::MemoryPack.Internal.Preserve]
        sealed class BoundingVolumeFormatter : global::MemoryPack.MemoryPackFormatter<BoundingVolume>
        {
            [global::MemoryPack.Internal.Preserve]
            public override void Serialize<TBufferWriter>(ref global::MemoryPack.MemoryPackWriter<TBufferWriter> writer, scoped ref BoundingVolume? value)
                => BoundingVolume.Serialize(ref writer, ref value);
        
            [global::MemoryPack.Internal.Preserve]
            public override void Deserialize(ref global::MemoryPack.MemoryPackReader reader, scoped ref BoundingVolume? value)
                => BoundingVolume.Deserialize(ref reader, ref value);
        }
    }

    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "9.10.13.0 (Newtonsoft.Json v9.0.0.0)")]
    public class TileContent : global::MemoryPack.IMemoryPackable<TileContent>, MemoryPack.IMemoryPackFormatterRegister
    {
        [global::Newtonsoft.Json.JsonProperty("boundingVolume", Required = global::Newtonsoft.Json.Required.DisallowNull, NullValueHandling = global::Newtonsoft.Json.NullValueHandling.Ignore)]
        public BoundingVolume BoundingVolume = new BoundingVolume();

        [global::Newtonsoft.Json.JsonProperty("uri", NullValueHandling = global::Newtonsoft.Json.NullValueHandling.Ignore)]
        public string? Uri { get; set; }

        [global::Newtonsoft.Json.JsonProperty("url", NullValueHandling = global::Newtonsoft.Json.NullValueHandling.Ignore)]
        public string? Url { get; set; }

        public string? GetUri() {
            return Uri ?? Url;
        }

        [global::MemoryPack.MemoryPackIgnore]
        [global::Newtonsoft.Json.JsonProperty("extras", Required = global::Newtonsoft.Json.Required.DisallowNull, NullValueHandling = global::Newtonsoft.Json.NullValueHandling.Ignore)]
        public global::Newtonsoft.Json.Linq.JObject? Extras { get; set; }

        [global::Newtonsoft.Json.JsonProperty("extensions", Required = global::Newtonsoft.Json.Required.DisallowNull, NullValueHandling = global::Newtonsoft.Json.NullValueHandling.Ignore)]
        public System.Collections.Generic.Dictionary<string, global::Newtonsoft.Json.Linq.JObject?>? Extensions = new System.Collections.Generic.Dictionary<string, global::Newtonsoft.Json.Linq.JObject?>();

        public string ToJson() {
            return Newtonsoft.Json.JsonConvert.SerializeObject(this);
        }

        public static TileContent? FromJson(string data) {
            return Newtonsoft.Json.JsonConvert.DeserializeObject<TileContent>(data);
        }

        static TileContent()
        {
            RegisterFormatter();
        }

        [global::MemoryPack.Internal.Preserve]
        public static void RegisterFormatter()
        {
            if (!global::MemoryPack.MemoryPackFormatterProvider.IsRegistered<TileContent>())
            {
                global::MemoryPack.MemoryPackFormatterProvider.Register(new TileContentFormatter());
            }
            if (!global::MemoryPack.MemoryPackFormatterProvider.IsRegistered<TileContent[]>())
            {
                global::MemoryPack.MemoryPackFormatterProvider.Register(new global::MemoryPack.Formatters.ArrayFormatter<TileContent>());
            }
            if (!global::MemoryPack.MemoryPackFormatterProvider.IsRegistered<System.Collections.Generic.Dictionary<string, global::Newtonsoft.Json.Linq.JObject?>>())
            {
                global::MemoryPack.MemoryPackFormatterProvider.Register(new global::MemoryPack.Formatters.DictionaryFormatter<string, global::Newtonsoft.Json.Linq.JObject?>());
            }
        }

        /// <summary>Serializes BoundingVolume -> 0, Uri -> 1, Url -> 2, Extensions -> 3</summary>
        [global::MemoryPack.Internal.Preserve]
        public static void Serialize<TBufferWriter>(ref global::MemoryPack.MemoryPackWriter<TBufferWriter> writer, scoped ref TileContent? value) where TBufferWriter : System.Buffers.IBufferWriter<byte>
        {
            if (value == null)
            {
                writer.WriteNullObjectHeader();
                return;
            }
            writer.WriteObjectHeader(4);
            writer.WritePackable(value.BoundingVolume);
            writer.WriteString(value.Uri);
            writer.WriteString(value.Url);
            writer.WriteValue(value.Extensions);
        }

        /// <summary>Deserializes BoundingVolume -> 0, Uri -> 1, Url -> 2, Extensions -> 3</summary>
        [global::MemoryPack.Internal.Preserve]
        public static void Deserialize(ref global::MemoryPack.MemoryPackReader reader, scoped ref TileContent? value)
        {
            if (!reader.TryReadObjectHeader(out var count))
            {
                value = null;
                return;
            }
            
            BoundingVolume __BoundingVolume;
            System.String? __Uri;
            System.String? __Url;
            System.Collections.Generic.Dictionary<string, global::Newtonsoft.Json.Linq.JObject?>? __Extensions;
            if (count == 4 && value == null)
            {
                __BoundingVolume = reader.ReadPackable<BoundingVolume>()!;
                __Uri = reader.ReadString();
                __Url = reader.ReadString();
                __Extensions = reader.ReadValue<System.Collections.Generic.Dictionary<string, global::Newtonsoft.Json.Linq.JObject?>?>();
            }
            else
            {
                if (count > 4)
                {
                    global::MemoryPack.MemoryPackSerializationException.ThrowInvalidPropertyCount(typeof(TileContent), 4, count);
                    return;
                }
                if (value == null)
                {
                    __BoundingVolume = default!;
                    __Uri = default;
                    __Url = default;
                    __Extensions = default;
                }
                else
                {
                    __BoundingVolume = value.BoundingVolume;
                    __Uri = value.Uri;
                    __Url = value.Url;
                    __Extensions = value.Extensions;
                }
                if (count != 0)
                {
                    reader.ReadPackable(ref __BoundingVolume!);
                    if (count != 1)
                    {
                        __Uri = reader.ReadString();
                        if (count != 2)
                        {
                            __Url = reader.ReadString();
                            if (count != 3)
                            {
                                reader.ReadValue(ref __Extensions);
                            }
                        }
                    }
                }
            }
            if (value == null)
            {
                value = new TileContent() { BoundingVolume = __BoundingVolume, Uri = __Uri, Url = __Url, Extensions = __Extensions };
            }
            else
            {
                value.BoundingVolume = __BoundingVolume;
                value.Uri = __Uri;
                value.Url = __Url;
                value.Extensions = __Extensions;
            }
        }

        [global::MemoryPack.Internal.Preserve]
        sealed class TileContentFormatter : global::MemoryPack.MemoryPackFormatter<TileContent>
        {
            [global::MemoryPack.Internal.Preserve]
            public override void Serialize<TBufferWriter>(ref global::MemoryPack.MemoryPackWriter<TBufferWriter> writer, scoped ref TileContent? value)
                => TileContent.Serialize(ref writer, ref value);
        
            [global::MemoryPack.Internal.Preserve]
            public override void Deserialize(ref global::MemoryPack.MemoryPackReader reader, scoped ref TileContent? value)
                => TileContent.Deserialize(ref reader, ref value);
        }
    }
}

#pragma warning restore  108
#pragma warning restore  114
#pragma warning restore  472
#pragma warning restore  628
#pragma warning restore  108
#pragma warning restore  3016

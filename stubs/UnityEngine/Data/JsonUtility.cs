// Stand-in for Unity's UnityEngine.JsonUtility (JSON serialize module): Unity's field rules (public and [SerializeField] fields, no properties or dictionaries) over Newtonsoft.Json.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using UnityEngine.Serialization;

namespace UnityEngine
{
    public static class JsonUtility
    {
        sealed class UnityContractResolver : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type objectType)
                => SerializedFields.Of(objectType).Cast<MemberInfo>().ToList();

            protected override IList<JsonProperty> CreateProperties(Type type, MemberSerialization memberSerialization)
            {
                var props = new List<JsonProperty>();
                foreach (var f in SerializedFields.Of(type))
                {
                    var p = CreateProperty(f, memberSerialization);
                    p.PropertyName = f.Name;
                    p.Readable = true;
                    p.Writable = true;
                    props.Add(p);
                    foreach (var old in f.GetCustomAttributes<FormerlySerializedAsAttribute>())
                    {
                        if (props.Any(x => x.PropertyName == old.oldName)) continue;
                        var alias = CreateProperty(f, memberSerialization);
                        alias.PropertyName = old.oldName;
                        alias.Readable = false;
                        alias.Writable = true;
                        props.Add(alias);
                    }
                }
                return props;
            }

            protected override JsonObjectContract CreateObjectContract(Type objectType)
            {
                var c = base.CreateObjectContract(objectType);
                if (!objectType.IsAbstract && !typeof(Object).IsAssignableFrom(objectType))
                    c.DefaultCreator = () => Activator.CreateInstance(objectType, true);
                if (typeof(ISerializationCallbackReceiver).IsAssignableFrom(objectType))
                {
                    c.OnSerializingCallbacks.Add((o, ctx) => ((ISerializationCallbackReceiver)o).OnBeforeSerialize());
                    c.OnDeserializedCallbacks.Add((o, ctx) => ((ISerializationCallbackReceiver)o).OnAfterDeserialize());
                }
                return c;
            }

            protected override JsonContract CreateContract(Type objectType)
            {
                if (typeof(Object).IsAssignableFrom(objectType))
                {
                    var c = CreateObjectContract(objectType);
                    c.Converter = s_ObjectRef;
                    return c;
                }
                return base.CreateContract(objectType);
            }
        }

        /// <summary>Engine objects inside serialized data are written as {"instanceID":N}, as Unity does.</summary>
        sealed class ObjectReferenceConverter : JsonConverter
        {
            public bool Root;

            public override bool CanConvert(Type objectType) => typeof(Object).IsAssignableFrom(objectType);

            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
            {
                writer.WriteStartObject();
                writer.WritePropertyName("instanceID");
                writer.WriteValue(value is Object o && o ? o.GetInstanceID() : 0);
                writer.WriteEndObject();
            }

            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
            {
                if (reader.TokenType == JsonToken.Null) return null;
                var jo = JObject.Load(reader);
                int id = jo.Value<int?>("instanceID") ?? 0;
                if (id == 0) return null;
                var found = Resources.InstanceIDToObject(id);
                return found != null && objectType.IsInstanceOfType(found) ? found : null;
            }
        }

        static readonly ObjectReferenceConverter s_ObjectRef = new ObjectReferenceConverter();
        static readonly UnityContractResolver s_Resolver = new UnityContractResolver();

        static JsonSerializerSettings Settings(bool pretty) => new JsonSerializerSettings
        {
            ContractResolver = s_Resolver,
            Formatting = pretty ? Formatting.Indented : Formatting.None,
            ObjectCreationHandling = ObjectCreationHandling.Replace,
            MissingMemberHandling = MissingMemberHandling.Ignore,
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
            FloatParseHandling = FloatParseHandling.Double,
            Culture = System.Globalization.CultureInfo.InvariantCulture
        };

        static void CheckObjectType(Type type)
        {
            if (type == null) throw new ArgumentNullException(nameof(type));
            if (type.IsPrimitive || type == typeof(string) || type.IsArray || type.IsEnum ||
                (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)))
                throw new ArgumentException("JSON must represent an object type.");
        }

        public static string ToJson(object obj) => ToJson(obj, false);

        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return "";
            if (obj is Object o && !(o is MonoBehaviour) && !(o is ScriptableObject))
                throw new ArgumentException("JsonUtility.ToJson does not support engine types.");
            CheckObjectType(obj.GetType());
            var sw = new System.IO.StringWriter(System.Globalization.CultureInfo.InvariantCulture);
            using (var writer = new JsonTextWriter(sw) { Formatting = prettyPrint ? Formatting.Indented : Formatting.None, IndentChar = ' ', Indentation = 4 })
                WriteObject(writer, obj, 0);
            return sw.ToString();
        }

        // Unity's writer: null strings become "", null lists [], null serializable objects a default object, engine objects {"instanceID":N}; depth stops at 10.
        static void WriteObject(JsonWriter w, object obj, int depth)
        {
            (obj as ISerializationCallbackReceiver)?.OnBeforeSerialize();
            w.WriteStartObject();
            foreach (var f in SerializedFields.Of(obj.GetType()))
            {
                w.WritePropertyName(f.Name);
                WriteValue(w, f.GetValue(obj), f.FieldType, depth + 1);
            }
            w.WriteEndObject();
        }

        static void WriteValue(JsonWriter w, object value, Type type, int depth)
        {
            if (type == typeof(string)) { w.WriteValue((string)value ?? ""); return; }
            if (type.IsEnum) { w.WriteValue(Convert.ToInt64(value)); return; }
            if (type == typeof(float)) { w.WriteValue((float)value); return; }
            if (type == typeof(double)) { w.WriteValue((double)value); return; }
            if (type == typeof(bool)) { w.WriteValue((bool)value); return; }
            if (type == typeof(char)) { w.WriteValue((int)(char)value); return; }
            if (type == typeof(ulong)) { w.WriteValue((ulong)value); return; }
            if (type.IsPrimitive) { w.WriteValue(Convert.ToInt64(value)); return; }
            if (typeof(Object).IsAssignableFrom(type))
            {
                w.WriteStartObject();
                w.WritePropertyName("instanceID");
                w.WriteValue(value is Object o && o ? o.GetInstanceID() : 0);
                w.WriteEndObject();
                return;
            }
            if (type.IsArray || (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)))
            {
                Type et = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
                w.WriteStartArray();
                if (value is System.Collections.IEnumerable items && depth <= 10)
                    foreach (var item in items) WriteValue(w, item, et, depth + 1);
                w.WriteEndArray();
                return;
            }
            if (depth > 10) { w.WriteStartObject(); w.WriteEndObject(); return; }
            if (value == null)
            {
                try { value = Activator.CreateInstance(type, true); }
                catch { w.WriteStartObject(); w.WriteEndObject(); return; }
            }
            WriteObject(w, value, depth);
        }

        public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));

        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json)) return null;
            CheckObjectType(type);
            if (typeof(Object).IsAssignableFrom(type))
                throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + ".'");
            var target = Activator.CreateInstance(type, true);
            Populate(json, ref target);
            return target;
        }

        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            if (string.IsNullOrEmpty(json)) return;
            if (objectToOverwrite == null) throw new ArgumentNullException(nameof(objectToOverwrite));
            if (objectToOverwrite is Object o && !(o is MonoBehaviour) && !(o is ScriptableObject))
                throw new ArgumentException("Engine types cannot be overwritten from JSON.");
            object target = objectToOverwrite;
            Populate(json, ref target);
        }

        static void Populate(string json, ref object target)
        {
            JObject jo;
            try { jo = JObject.Parse(json); }
            catch (JsonReaderException e) { throw new ArgumentException("JSON parse error: " + e.Message, e); }
            var serializer = JsonSerializer.Create(Settings(false));
            foreach (var f in SerializedFields.Of(target.GetType()))
            {
                JToken token = jo[f.Name];
                if (token == null)
                    foreach (var old in f.GetCustomAttributes<FormerlySerializedAsAttribute>())
                        if ((token = jo[old.oldName]) != null) break;
                if (token == null) continue;
                try
                {
                    f.SetValue(target, token.Type == JTokenType.Null && f.FieldType.IsValueType ? Activator.CreateInstance(f.FieldType) : token.ToObject(f.FieldType, serializer));
                }
                catch (Exception e) when (e is JsonException || e is FormatException || e is InvalidCastException || e is ArgumentException)
                {
                    throw new ArgumentException($"JSON parse error: invalid value for field '{f.Name}'.", e);
                }
            }
            (target as ISerializationCallbackReceiver)?.OnAfterDeserialize();
        }
    }
}

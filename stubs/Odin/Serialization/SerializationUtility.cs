// Stand-in for Odin Serializer's Sirenix.Serialization.SerializationUtility: SerializeValue/DeserializeValue of whole object graphs in the binary or JSON format.
using System;
using System.Collections.Generic;
using System.IO;

namespace Sirenix.Serialization
{
    public static class SerializationUtility
    {
        public static byte[] SerializeValue<T>(T value, DataFormat format = DataFormat.Binary, SerializationContext context = null)
        {
            using var stream = new MemoryStream();
            SerializeValue(value, stream, format, context);
            return stream.ToArray();
        }

        /// <summary>
        /// In this stub the context argument is ignored here and in the other SerializeValue
        /// overloads, unlike Odin, whose writers take their binder and settings from the
        /// serialization context; the deserialize overloads here use only the deserialization
        /// context's Binder.
        /// </summary>
        public static void SerializeValue<T>(T value, Stream stream, DataFormat format, SerializationContext context = null)
            => Guard("serialization of " + typeof(T).Name, () =>
            {
                WriteRoot(new GraphWriter().Write(value, typeof(T)), stream, format);
                return true;
            });

        public static byte[] SerializeValueWeak(object value, DataFormat format = DataFormat.Binary, SerializationContext context = null)
        {
            using var stream = new MemoryStream();
            Guard("serialization of " + (value?.GetType().Name ?? "null"), () =>
            {
                WriteRoot(new GraphWriter().Write(value, typeof(object)), stream, format);
                return true;
            });
            return stream.ToArray();
        }

        /// <summary>Engine objects in the graph are not written; they are collected in the list and written by index.</summary>
        public static byte[] SerializeValue<T, TUnityObject>(T value, DataFormat format, out List<TUnityObject> unityObjects, SerializationContext context = null)
        {
            var collected = new List<object>();
            using var stream = new MemoryStream();
            WriteRoot(new GraphWriter(collected).Write(value, typeof(T)), stream, format);
            unityObjects = collected.ConvertAll(o => (TUnityObject)o);
            return stream.ToArray();
        }

        public static T DeserializeValue<T>(byte[] bytes, DataFormat format = DataFormat.Binary, DeserializationContext context = null)
        {
            using var stream = new MemoryStream(bytes, false);
            return DeserializeValue<T>(stream, format, context);
        }

        public static T DeserializeValue<T>(Stream stream, DataFormat format, DeserializationContext context = null)
        {
            var value = Guard("deserialization of " + typeof(T).Name, () => new GraphReader(null, context?.Binder).Read(ReadRoot(stream, format), typeof(T)));
            return value == null ? default : (T)value;
        }

        public static T DeserializeValue<T, TUnityObject>(byte[] bytes, DataFormat format, List<TUnityObject> referencedUnityObjects,
            DeserializationContext context = null)
        {
            using var stream = new MemoryStream(bytes, false);
            var value = new GraphReader(referencedUnityObjects, context?.Binder).Read(ReadRoot(stream, format), typeof(T));
            return value == null ? default : (T)value;
        }

        public static object DeserializeValueWeak(byte[] bytes, DataFormat format = DataFormat.Binary, DeserializationContext context = null)
        {
            using var stream = new MemoryStream(bytes, false);
            return Guard("deserialization", () => new GraphReader(null, context?.Binder).Read(ReadRoot(stream, format), typeof(object)));
        }

        /// <summary>A deep copy made by a round trip through the binary format.</summary>
        public static object CreateCopy(object source)
        {
            if (source == null) return null;
            return DeserializeValueWeak(SerializeValueWeak(source));
        }

        /// <summary>Runs a (de)serialization step; a failure inside it aborts the whole call with SerializationAbortException.</summary>
        static T Guard<T>(string what, Func<T> step)
        {
            try
            {
                return step();
            }
            catch (Exception e) when (e is InvalidDataException || e is EndOfStreamException || e is InvalidOperationException
                                      || e is System.Text.Json.JsonException || e is InvalidCastException || e is FormatException
                                      || e is OverflowException || e is ArgumentException || e is MissingMethodException
                                      || e is System.Reflection.TargetInvocationException || e is NotSupportedException)
            {
                throw new SerializationAbortException("Odin serializer: " + what + " aborted: " + e.Message, e);
            }
        }

        static void WriteRoot(SerializationNode root, Stream stream, DataFormat format)
        {
            switch (format)
            {
                case DataFormat.Binary:
                    BinaryNodeFormat.Write(stream, root);
                    break;
                case DataFormat.JSON:
                    JsonNodeFormat.Write(stream, root);
                    break;
                default:
                    throw new NotSupportedException("Odin serializer: the Nodes format writes no bytes.");
            }
        }

        static SerializationNode ReadRoot(Stream stream, DataFormat format)
        {
            switch (format)
            {
                case DataFormat.Binary:
                    return BinaryNodeFormat.Read(stream);
                case DataFormat.JSON:
                    return JsonNodeFormat.Read(stream);
                default:
                    throw new NotSupportedException("Odin serializer: the Nodes format reads no bytes.");
            }
        }
    }
}

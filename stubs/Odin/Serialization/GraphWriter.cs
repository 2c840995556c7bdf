// Stand-in for Odin Serializer's writing side: turns an object graph (shared references and cycles kept) into SerializationNodes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

namespace Sirenix.Serialization
{
    internal sealed class GraphWriter
    {
        readonly Dictionary<object, int> ids = new Dictionary<object, int>(ReferenceEqualityComparer.Instance);
        readonly List<object> unityObjects;

        public GraphWriter(List<object> unityObjects = null)
        {
            this.unityObjects = unityObjects;
        }

        public SerializationNode Write(object value, Type declaredType)
        {
            if (value == null) return SerializationNode.Null;
            var type = value.GetType();
            var typeName = NeedsTypeName(type, declaredType) ? TypeNames.GetName(type) : null;

            if (TryWriteValue(value, type, out var primitive))
            {
                return new SerializationNode { Kind = SerializationNodeKind.Value, TypeName = typeName, Value = primitive };
            }
            // Delegates are written as null in this stub, while Odin serializes them with their
            // target and method.
            if (value is Delegate) return SerializationNode.Null;
            if (SerializationPolicy.IsUnityObject(type))
            {
                // Engine objects are kept outside the bytes, by index, when the caller collects them.
                if (unityObjects == null) return SerializationNode.Null;
                var index = unityObjects.IndexOf(value);
                if (index < 0)
                {
                    index = unityObjects.Count;
                    unityObjects.Add(value);
                }
                return new SerializationNode { Kind = SerializationNodeKind.Value, TypeName = "$unity", Value = index };
            }

            var id = -1;
            if (!type.IsValueType)
            {
                if (ids.TryGetValue(value, out var existing))
                {
                    return new SerializationNode { Kind = SerializationNodeKind.Reference, Id = existing };
                }
                id = ids.Count;
                ids.Add(value, id);
            }

            if (type.IsArray)
            {
                var elementType = type.GetElementType();
                var node = NewSequence(typeName, id);
                foreach (var item in (Array)value) node.Items.Add(Write(item, elementType));
                return node;
            }
            if (value is IDictionary dictionary)
            {
                var args = GenericArguments(type, typeof(IDictionary<,>));
                var node = NewSequence(typeName, id);
                foreach (DictionaryEntry entry in dictionary)
                {
                    node.Items.Add(new SerializationNode
                    {
                        Kind = SerializationNodeKind.Object,
                        Members = new List<KeyValuePair<string, SerializationNode>>
                        {
                            new KeyValuePair<string, SerializationNode>("$k", Write(entry.Key, args?[0] ?? typeof(object))),
                            new KeyValuePair<string, SerializationNode>("$v", Write(entry.Value, args?[1] ?? typeof(object))),
                        },
                    });
                }
                return node;
            }
            if (IsCollection(type, out var itemType))
            {
                var node = NewSequence(typeName, id);
                foreach (var item in (IEnumerable)value) node.Items.Add(Write(item, itemType));
                return node;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(KeyValuePair<,>))
            {
                var args = type.GetGenericArguments();
                return new SerializationNode
                {
                    Kind = SerializationNodeKind.Object,
                    TypeName = typeName,
                    Members = new List<KeyValuePair<string, SerializationNode>>
                    {
                        new KeyValuePair<string, SerializationNode>("Key", Write(type.GetProperty("Key").GetValue(value), args[0])),
                        new KeyValuePair<string, SerializationNode>("Value", Write(type.GetProperty("Value").GetValue(value), args[1])),
                    },
                };
            }

            Callbacks.BeforeSerialize(value);
            var obj = new SerializationNode
            {
                Kind = SerializationNodeKind.Object,
                TypeName = typeName,
                Id = id,
                Members = new List<KeyValuePair<string, SerializationNode>>(),
            };
            foreach (var member in SerializationPolicy.GetMembers(type))
            {
                obj.Members.Add(new KeyValuePair<string, SerializationNode>(member.Name, Write(member.Field.GetValue(value), member.Field.FieldType)));
            }
            return obj;
        }

        static SerializationNode NewSequence(string typeName, int id)
            => new SerializationNode { Kind = SerializationNodeKind.Sequence, TypeName = typeName, Id = id, Items = new List<SerializationNode>() };

        static bool NeedsTypeName(Type runtime, Type declared)
        {
            if (declared == null || runtime == declared) return false;
            var underlying = Nullable.GetUnderlyingType(declared);
            return underlying != runtime;
        }

        internal static Type[] GenericArguments(Type type, Type openInterface)
        {
            if (type.IsGenericType && type.GetGenericTypeDefinition() == openInterface) return type.GetGenericArguments();
            foreach (var i in type.GetInterfaces())
            {
                if (i.IsGenericType && i.GetGenericTypeDefinition() == openInterface) return i.GetGenericArguments();
            }
            return null;
        }

        /// <summary>Lists, sets and other collections that can be refilled through Add.</summary>
        internal static bool IsCollection(Type type, out Type itemType)
        {
            itemType = typeof(object);
            if (type == typeof(string)) return false;
            var args = GenericArguments(type, typeof(ICollection<>));
            if (args != null)
            {
                itemType = args[0];
                return true;
            }
            if (typeof(IList).IsAssignableFrom(type)) return true;
            if (type.IsGenericType)
            {
                var def = type.GetGenericTypeDefinition();
                if (def == typeof(Queue<>) || def == typeof(Stack<>))
                {
                    itemType = type.GetGenericArguments()[0];
                    return true;
                }
            }
            return false;
        }

        /// <summary>Primitives, strings, enums and a few framework structs are written as single values.</summary>
        internal static bool TryWriteValue(object value, Type type, out object result)
        {
            result = null;
            switch (value)
            {
                case string _:
                case bool _:
                case byte _:
                case sbyte _:
                case short _:
                case ushort _:
                case int _:
                case uint _:
                case long _:
                case ulong _:
                case float _:
                case double _:
                case decimal _:
                case char _:
                case byte[] _:
                    result = value;
                    return true;
                case Enum e:
                    result = Enum.GetUnderlyingType(type) == typeof(ulong) ? (object)Convert.ToUInt64(e) : Convert.ToInt64(e);
                    return true;
                case Guid g:
                    result = g.ToString("D");
                    return true;
                case DateTime d:
                    result = d.ToString("o", CultureInfo.InvariantCulture);
                    return true;
                case DateTimeOffset d:
                    result = d.ToString("o", CultureInfo.InvariantCulture);
                    return true;
                case TimeSpan t:
                    result = t.Ticks;
                    return true;
                case Type t:
                    result = TypeNames.GetName(t);
                    return true;
            }
            return false;
        }
    }
}

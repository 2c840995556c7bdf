// Stand-in for Odin Serializer's reading side: rebuilds the object graph (shared references and cycles kept) from SerializationNodes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace Sirenix.Serialization
{
    internal sealed class GraphReader
    {
        readonly Dictionary<int, object> objects = new Dictionary<int, object>();
        readonly IList unityObjects;
        readonly TwoWaySerializationBinder binder;

        public GraphReader(IList unityObjects = null, TwoWaySerializationBinder binder = null)
        {
            this.unityObjects = unityObjects;
            this.binder = binder ?? TwoWaySerializationBinder.Default;
        }

        public object Read(SerializationNode node, Type declaredType)
        {
            switch (node.Kind)
            {
                case SerializationNodeKind.Null:
                    return declaredType != null && declaredType.IsValueType && Nullable.GetUnderlyingType(declaredType) == null
                        ? Activator.CreateInstance(declaredType)
                        : null;
                case SerializationNodeKind.Reference:
                    if (!objects.TryGetValue(node.Id, out var target))
                    {
                        throw new InvalidOperationException("Odin serializer: reference to unknown object id " + node.Id + ".");
                    }
                    return target;
                case SerializationNodeKind.Value:
                    if (node.TypeName == "$unity")
                    {
                        var index = Convert.ToInt32(node.Value, CultureInfo.InvariantCulture);
                        return unityObjects != null && index >= 0 && index < unityObjects.Count ? unityObjects[index] : null;
                    }
                    return ConvertValue(node.Value, TargetType(node, declaredType), binder);
                case SerializationNodeKind.Sequence:
                    return ReadSequence(node, TargetType(node, declaredType));
                case SerializationNodeKind.Object:
                    return ReadObject(node, TargetType(node, declaredType));
            }
            throw new InvalidOperationException("Odin serializer: bad node kind " + node.Kind + ".");
        }

        /// <summary>The type the binder binds the entry's name to; an entry without a name, or whose name it binds to no type, is read as the declared type.</summary>
        Type TargetType(SerializationNode node, Type declaredType)
        {
            var type = (node.TypeName != null ? binder.BindToType(node.TypeName) : null) ?? declaredType ?? typeof(object);
            return Nullable.GetUnderlyingType(type) ?? type;
        }

        void Register(SerializationNode node, object value)
        {
            if (node.Id >= 0) objects[node.Id] = value;
        }

        object ReadSequence(SerializationNode node, Type type)
        {
            if (type.IsArray)
            {
                var elementType = type.GetElementType();
                var array = Array.CreateInstance(elementType, node.Items.Count);
                Register(node, array);
                for (var i = 0; i < node.Items.Count; i++) array.SetValue(Read(node.Items[i], elementType), i);
                return array;
            }
            if (type.IsInterface || type.IsAbstract) type = ConcreteFor(type);
            var instance = CreateInstance(type);
            Register(node, instance);

            var dictArgs = GraphWriter.GenericArguments(type, typeof(IDictionary<,>));
            if (instance is IDictionary dictionary)
            {
                foreach (var entry in node.Items)
                {
                    var key = Read(Member(entry, "$k"), dictArgs?[0] ?? typeof(object));
                    var value = Read(Member(entry, "$v"), dictArgs?[1] ?? typeof(object));
                    dictionary[key] = value;
                }
                return instance;
            }

            GraphWriter.IsCollection(type, out var itemType);
            var items = node.Items.Select(n => Read(n, itemType)).ToList();
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Stack<>))
            {
                items.Reverse();
                var push = type.GetMethod("Push");
                foreach (var item in items) push.Invoke(instance, new[] { item });
                return instance;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Queue<>))
            {
                var enqueue = type.GetMethod("Enqueue");
                foreach (var item in items) enqueue.Invoke(instance, new[] { item });
                return instance;
            }
            if (instance is IList list)
            {
                foreach (var item in items) list.Add(item);
                return instance;
            }
            var collection = typeof(ICollection<>).MakeGenericType(itemType);
            var add = collection.GetMethod("Add");
            foreach (var item in items) add.Invoke(instance, new[] { item });
            return instance;
        }

        object ReadObject(SerializationNode node, Type type)
        {
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(KeyValuePair<,>))
            {
                var args = type.GetGenericArguments();
                return Activator.CreateInstance(type, Read(Member(node, "Key"), args[0]), Read(Member(node, "Value"), args[1]));
            }
            if (SerializationPolicy.IsUnityObject(type) && !CanCreateUnityObject(type)) return null;

            var instance = CreateInstance(type);
            Register(node, instance);
            var members = SerializationPolicy.GetMembers(type);
            foreach (var pair in node.Members)
            {
                var member = members.FirstOrDefault(m => m.Name == pair.Key);
                if (member == null) continue;
                member.Field.SetValue(instance, Read(pair.Value, member.Field.FieldType));
            }
            Callbacks.AfterDeserialize(instance);
            return instance;
        }

        static SerializationNode Member(SerializationNode node, string name)
        {
            foreach (var pair in node.Members)
            {
                if (pair.Key == name) return pair.Value;
            }
            return SerializationNode.Null;
        }

        static bool CanCreateUnityObject(Type type) => FindScriptableObjectFactory(type) != null;

        static MethodInfo FindScriptableObjectFactory(Type type)
        {
            for (var b = type; b != null; b = b.BaseType)
            {
                if (b.FullName == "UnityEngine.ScriptableObject")
                {
                    return b.GetMethod("CreateInstance", BindingFlags.Public | BindingFlags.Static, null, new[] { typeof(Type) }, null);
                }
            }
            return null;
        }

        /// <summary>Through the parameterless constructor when there is one (so unsaved fields keep their initial values), else uninitialized.</summary>
        static object CreateInstance(Type type)
        {
            var factory = FindScriptableObjectFactory(type);
            if (factory != null) return factory.Invoke(null, new object[] { type });
            if (type.IsValueType) return Activator.CreateInstance(type);
            var ctor = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            return ctor != null ? ctor.Invoke(null) : RuntimeHelpers.GetUninitializedObject(type);
        }

        static Type ConcreteFor(Type type)
        {
            if (type.IsGenericType)
            {
                var def = type.GetGenericTypeDefinition();
                var args = type.GetGenericArguments();
                if (def == typeof(IDictionary<,>) || def == typeof(IReadOnlyDictionary<,>)) return typeof(Dictionary<,>).MakeGenericType(args);
                if (def == typeof(ISet<>)) return typeof(HashSet<>).MakeGenericType(args);
                return typeof(List<>).MakeGenericType(args);
            }
            if (typeof(IDictionary).IsAssignableFrom(type)) return typeof(Hashtable);
            return typeof(List<object>);
        }

        /// <summary>A stored value (typed from binary, text from JSON) as the asked type.</summary>
        internal static object ConvertValue(object value, Type type, TwoWaySerializationBinder binder)
        {
            if (value == null) return null;
            var inv = CultureInfo.InvariantCulture;
            if (type == typeof(object) || type.IsInstanceOfType(value) && !type.IsEnum) return value;
            if (type.IsEnum)
            {
                var underlying = Enum.GetUnderlyingType(type);
                if (value is string s && !IsNumber(s)) return Enum.Parse(type, s);
                return Enum.ToObject(type, underlying == typeof(ulong)
                    ? (object)Convert.ToUInt64(value, inv)
                    : Convert.ToInt64(value, inv));
            }
            if (type == typeof(Guid)) return Guid.Parse((string)value);
            if (type == typeof(DateTime)) return DateTime.Parse((string)value, inv, DateTimeStyles.RoundtripKind);
            if (type == typeof(DateTimeOffset)) return DateTimeOffset.Parse((string)value, inv, DateTimeStyles.RoundtripKind);
            if (type == typeof(TimeSpan)) return new TimeSpan(Convert.ToInt64(value, inv));
            if (typeof(Type).IsAssignableFrom(type)) return binder.BindToType((string)value);
            if (type == typeof(byte[])) return value is string b64 ? Convert.FromBase64String(b64) : value;
            if (type == typeof(char)) return value is string c ? c[0] : Convert.ToChar(value, inv);
            if (type == typeof(float) && value is string f) return float.Parse(f, NumberStyles.Float, inv);
            if (type == typeof(double) && value is string d) return double.Parse(d, NumberStyles.Float, inv);
            return Convert.ChangeType(value, type, inv);
        }

        static bool IsNumber(string s) => s.Length > 0 && (char.IsDigit(s[0]) || s[0] == '-');
    }
}

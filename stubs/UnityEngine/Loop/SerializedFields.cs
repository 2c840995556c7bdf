// Stand-in for Unity's serialization rules (engine internals): which fields Unity serializes, and a deep copy of them used by Instantiate.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class SerializedFields
    {
        static readonly ConcurrentDictionary<Type, FieldInfo[]> s_Cache = new ConcurrentDictionary<Type, FieldInfo[]>();

        /// <summary>Fields Unity would serialize: public or [SerializeField]/[SerializeReference], not static/readonly/[NonSerialized], of a serializable type.</summary>
        internal static FieldInfo[] Of(Type type)
        {
            return s_Cache.GetOrAdd(type, t =>
            {
                var perType = new List<List<FieldInfo>>();
                for (var cur = t; cur != null && cur != typeof(object); cur = cur.BaseType)
                {
                    if (cur.Assembly == typeof(Object).Assembly && IsEngineBase(cur)) break;
                    var own = new List<FieldInfo>();
                    foreach (var f in cur.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (f.IsInitOnly || f.IsLiteral || f.IsNotSerialized) continue;
                        bool marked = f.IsDefined(typeof(SerializeField), true) || f.IsDefined(typeof(SerializeReference), true);
                        if (!f.IsPublic && !marked) continue;
                        if (!marked && f.IsDefined(typeof(CompilerGeneratedAttribute), false)) continue;
                        if (!IsSerializableType(f.FieldType) && !f.IsDefined(typeof(SerializeReference), true)) continue;
                        own.Add(f);
                    }
                    own.Sort((a, b) => a.MetadataToken.CompareTo(b.MetadataToken));
                    perType.Add(own);
                }
                perType.Reverse();
                var list = perType.SelectMany(x => x).ToList();
                return list.ToArray();
            });
        }

        static bool IsEngineBase(Type t)
            => t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour) || t == typeof(ScriptableObject);

        internal static bool IsSerializableType(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string)) return true;
            if (typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) return t.GetArrayRank() == 1 && IsSerializableElement(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializableElement(t.GetGenericArguments()[0]);
            if (typeof(Delegate).IsAssignableFrom(t)) return false;
            if (t.IsInterface || t.IsAbstract && !t.IsSealed) return false;
            if (t.Assembly == typeof(Object).Assembly && t.IsValueType) return true;
            // Any closed type that carries [Serializable] passes this test. That takes in library
            // types such as Dictionary<,>, HashSet<> and DateTime, and Unity serializes none of
            // these.
            return t.IsDefined(typeof(SerializableAttribute), false) && !t.IsGenericTypeDefinition;
        }

        static bool IsSerializableElement(Type t)
        {
            if (t.IsArray) return false;
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return false;
            return IsSerializableType(t);
        }

        /// <summary>Copies the serialized fields of source into target, deep-copying serializable objects and collections and mapping engine objects through remap.</summary>
        internal static void Copy(object source, object target, Func<Object, Object> remap)
        {
            foreach (var f in Of(source.GetType()))
            {
                try { f.SetValue(target, CopyValue(f.GetValue(source), f.FieldType, remap, 0)); }
                catch (Exception) { }
            }
        }

        internal static object CopyValue(object value, Type declared, Func<Object, Object> remap, int depth)
        {
            if (value == null) return null;
            // Past depth 10, the value is handed on as the same object the source holds, not
            // copied. Unity's serializer stops at a depth limit of 10 and does not carry the
            // deeper data into a clone.
            if (depth > 10) return value;
            var t = value.GetType();
            if (t.IsPrimitive || t.IsEnum || value is string) return value;
            if (value is Object o) return remap != null ? remap(o) : o;
            if (value is Array arr)
            {
                var et = t.GetElementType();
                var copy = Array.CreateInstance(et, arr.Length);
                for (int i = 0; i < arr.Length; i++) copy.SetValue(CopyValue(arr.GetValue(i), et, remap, depth + 1), i);
                return copy;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var et = t.GetGenericArguments()[0];
                var src = (IList)value;
                var copy = (IList)Activator.CreateInstance(t, src.Count);
                foreach (var item in src) copy.Add(CopyValue(item, et, remap, depth + 1));
                return copy;
            }
            if (t.IsValueType)
            {
                // Engine structs are plain values; a serializable struct that holds engine objects (Odin's SerializationData)
                // is copied field by field so that its references point into the copy.
                if (!t.IsDefined(typeof(SerializableAttribute), false) || t.Assembly == typeof(Object).Assembly && !HoldsEngineObjects(t)) return value;
                object boxed = value;
                object result = Activator.CreateInstance(t);
                CopyInto(boxed, ref result, remap, depth);
                return result;
            }
            if (!IsSerializableType(t)) return value;
            object target;
            // The copy is made as the value's runtime type, and every reference is copied on its
            // own. Unity copies a field without [SerializeReference] as its declared type, so data
            // of a derived class is dropped. For a [SerializeReference] field, Unity keeps two
            // references to one object pointing at a single copy.
            try { target = Activator.CreateInstance(t, true); }
            catch { return value; }
            CopyInto(value, ref target, remap, depth);
            return target;
        }

        static bool HoldsEngineObjects(Type t) => Of(t).Any(f =>
        {
            var ft = f.FieldType.IsArray ? f.FieldType.GetElementType()
                : f.FieldType.IsGenericType && f.FieldType.GetGenericTypeDefinition() == typeof(List<>) ? f.FieldType.GetGenericArguments()[0] : f.FieldType;
            return typeof(Object).IsAssignableFrom(ft);
        });

        static void CopyInto(object source, ref object target, Func<Object, Object> remap, int depth)
        {
            foreach (var f in Of(source.GetType()))
            {
                try { f.SetValue(target, CopyValue(f.GetValue(source), f.FieldType, remap, depth + 1)); }
                catch (Exception) { }
            }
        }
    }
}

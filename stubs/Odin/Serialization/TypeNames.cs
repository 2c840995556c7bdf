// Stand-in for Odin Serializer's type-name binder (Sirenix.Serialization.TwoWaySerializationBinder): type <-> name without assembly versions.
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Reflection;

namespace Sirenix.Serialization
{
    internal static class TypeNames
    {
        static readonly ConcurrentDictionary<Type, string> names = new ConcurrentDictionary<Type, string>();
        static readonly ConcurrentDictionary<string, Type> types = new ConcurrentDictionary<string, Type>();

        public static string GetName(Type type) => names.GetOrAdd(type, Build);

        static string Build(Type type)
        {
            if (type.IsArray)
            {
                var rank = type.GetArrayRank();
                return GetName(type.GetElementType()) + "[" + new string(',', rank - 1) + "]";
            }
            if (type.IsGenericType && !type.IsGenericTypeDefinition)
            {
                var def = type.GetGenericTypeDefinition();
                var args = type.GetGenericArguments().Select(a => "[" + GetName(a) + "]");
                return def.FullName + "[" + string.Join(",", args) + "], " + def.Assembly.GetName().Name;
            }
            return type.FullName + ", " + type.Assembly.GetName().Name;
        }

        public static Type Resolve(string name)
        {
            if (name == null) return null;
            return types.GetOrAdd(name, n =>
            {
                var t = Type.GetType(n, AssemblyByName, TypeInAssembly, false);
                if (t == null) throw new InvalidOperationException("Odin serializer: cannot find type '" + n + "'.");
                return t;
            });
        }

        static Assembly AssemblyByName(AssemblyName name)
            => AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => a.GetName().Name == name.Name)
               ?? Assembly.Load(new AssemblyName(name.Name));

        static Type TypeInAssembly(Assembly assembly, string name, bool ignoreCase)
        {
            var t = assembly?.GetType(name, false, ignoreCase);
            if (t != null) return t;
            foreach (var a in AppDomain.CurrentDomain.GetAssemblies())
            {
                t = a.GetType(name, false, ignoreCase);
                if (t != null) return t;
            }
            return null;
        }
    }
}

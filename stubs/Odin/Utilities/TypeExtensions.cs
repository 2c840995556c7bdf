// Stand-in for Odin's Sirenix.Utilities.TypeExtensions: type relation helpers.
using System;

namespace Sirenix.Utilities
{
    public static class TypeExtensions
    {
        /// <summary>True when the type is, derives from or implements the other type (open generics included).</summary>
        public static bool InheritsFrom(this Type type, Type baseType)
        {
            if (baseType.IsAssignableFrom(type)) return true;
            if (!baseType.IsGenericTypeDefinition) return false;
            for (var t = type; t != null; t = t.BaseType)
            {
                if (t.IsGenericType && t.GetGenericTypeDefinition() == baseType) return true;
            }
            foreach (var i in type.GetInterfaces())
            {
                if (i.IsGenericType && i.GetGenericTypeDefinition() == baseType) return true;
            }
            return false;
        }

        public static bool InheritsFrom<TBase>(this Type type) => type.InheritsFrom(typeof(TBase));
    }
}

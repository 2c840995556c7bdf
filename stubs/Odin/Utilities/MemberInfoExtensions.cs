// Stand-in for Odin's Sirenix.Utilities.MemberInfoExtensions: member helpers.
using System;
using System.Reflection;

namespace Sirenix.Utilities
{
    public static class MemberInfoExtensions
    {
        /// <summary>The field type, property type, method return type or event handler type.</summary>
        public static Type GetReturnType(this MemberInfo memberInfo)
        {
            switch (memberInfo)
            {
                case FieldInfo f: return f.FieldType;
                case PropertyInfo p: return p.PropertyType;
                case MethodInfo m: return m.ReturnType;
                case EventInfo e: return e.EventHandlerType;
                default: return null;
            }
        }
    }
}

// Stand-in for Peppermint Data Binding's Peppermint.DataBinding.Internal reflection helpers: read and write a named property or field.
using System;
using System.Reflection;

namespace Peppermint.DataBinding.Internal
{
    public static class MemberAccessor
    {
        const BindingFlags MemberFlags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.FlattenHierarchy;

        public static MemberInfo FindMember(Type type, string name)
        {
            for (var t = type; t != null; t = t.BaseType)
            {
                var property = t.GetProperty(name, MemberFlags | BindingFlags.DeclaredOnly);
                if (property != null) return property;
                var field = t.GetField(name, MemberFlags | BindingFlags.DeclaredOnly);
                if (field != null) return field;
            }
            return null;
        }

        public static Type MemberType(MemberInfo member) => member is PropertyInfo p ? p.PropertyType : ((FieldInfo)member).FieldType;

        public static object GetMember(object owner, MemberInfo member)
        {
            if (member is PropertyInfo p)
            {
                var getter = p.GetGetMethod(true) ?? throw new InvalidOperationException("Binding: property '" + p.Name + "' cannot be read.");
                return getter.Invoke(owner, null);
            }
            return ((FieldInfo)member).GetValue(owner);
        }

        public static void SetMember(object owner, MemberInfo member, object value)
        {
            if (member is PropertyInfo p)
            {
                var setter = p.GetSetMethod(true) ?? throw new InvalidOperationException("Binding: property '" + p.Name + "' cannot be written.");
                try
                {
                    setter.Invoke(owner, new[] { value });
                }
                catch (TargetInvocationException e) when (e.InnerException != null)
                {
                    System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                }
                return;
            }
            ((FieldInfo)member).SetValue(owner, value);
        }
    }
}

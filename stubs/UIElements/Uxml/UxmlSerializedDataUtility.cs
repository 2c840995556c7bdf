// Stand-in for Unity's UnityEngine.UIElements.UxmlSerializedDataUtility (UI Toolkit): copies serialized UXML values so elements never share them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.UIElements
{
    public static class UxmlSerializedDataUtility
    {
        public static object CopySerialized(object value)
        {
            if (value == null)
                return null;
            Type type = value.GetType();
            if (type.IsPrimitive || type.IsEnum || value is string || value is Object || type.IsValueType)
                return value;
            if (value is ICloneable cloneable)
                return cloneable.Clone();
            if (value is IDictionary dict)
            {
                IDictionary copy = (IDictionary)Activator.CreateInstance(type);
                foreach (DictionaryEntry kv in dict)
                    copy[kv.Key] = CopySerialized(kv.Value);
                return copy;
            }
            if (value is IList list)
            {
                IList copy = type.IsArray
                    ? Array.CreateInstance(type.GetElementType(), list.Count)
                    : (IList)Activator.CreateInstance(type);
                for (int i = 0; i < list.Count; i++)
                {
                    if (type.IsArray)
                        copy[i] = CopySerialized(list[i]);
                    else
                        copy.Add(CopySerialized(list[i]));
                }
                return copy;
            }
            object clone;
            try
            {
                clone = Activator.CreateInstance(type, true);
            }
            catch (MissingMethodException)
            {
                return value;
            }
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsNotSerialized || typeof(Delegate).IsAssignableFrom(f.FieldType))
                        continue;
                    f.SetValue(clone, CopySerialized(f.GetValue(value)));
                }
            }
            return clone;
        }

        public static T CopySerialized<T>(object value) => (T)CopySerialized(value);
    }
}

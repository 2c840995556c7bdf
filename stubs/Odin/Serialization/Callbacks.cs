// Stand-in for Odin Serializer's serialization callbacks: calls ISerializationCallbackReceiver and [OnSerializing]/[OnDeserialized] methods of the objects serialized.
using System;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;

namespace Sirenix.Serialization
{
    internal static class Callbacks
    {
        /// <summary>
        /// Only [OnSerializing] and [OnDeserialized] methods are called here; Odin also calls
        /// [OnSerialized] and [OnDeserializing] methods.
        /// </summary>
        public static void BeforeSerialize(object value)
        {
            Invoke(value, "OnBeforeSerialize");
            InvokeAttributed(value, typeof(OnSerializingAttribute));
        }

        public static void AfterDeserialize(object value)
        {
            Invoke(value, "OnAfterDeserialize");
            InvokeAttributed(value, typeof(OnDeserializedAttribute));
        }

        static void Invoke(object value, string methodName)
        {
            var receiver = value.GetType().GetInterfaces().FirstOrDefault(i => i.Name == "ISerializationCallbackReceiver");
            receiver?.GetMethod(methodName)?.Invoke(value, null);
        }

        static void InvokeAttributed(object value, Type attribute)
        {
            for (var t = value.GetType(); t != null && t != typeof(object); t = t.BaseType)
            {
                foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!m.IsDefined(attribute, false)) continue;
                    var parameters = m.GetParameters();
                    m.Invoke(value, parameters.Length == 1 ? new object[] { new StreamingContext() } : null);
                }
            }
        }
    }
}

// Stand-in for Odin Serializer's Sirenix.Serialization.TwoWaySerializationBinder: binds types to the names written in the data and names read back to types.
using System;

namespace Sirenix.Serialization
{
    public abstract class TwoWaySerializationBinder
    {
        public static readonly TwoWaySerializationBinder Default = new DefaultSerializationBinder();

        public abstract string BindToName(Type type, DebugContext debugContext = null);

        /// <summary>Null when the name binds no type: the reader then reads the entry as the type it expects.</summary>
        public abstract Type BindToType(string typeName, DebugContext debugContext = null);

        public abstract bool ContainsType(string typeName);
    }
}

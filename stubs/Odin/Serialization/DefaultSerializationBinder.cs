// Stand-in for Odin Serializer's Sirenix.Serialization.DefaultSerializationBinder: any loaded type by its name (without assembly version).
using System;

namespace Sirenix.Serialization
{
    public sealed class DefaultSerializationBinder : TwoWaySerializationBinder
    {
        public override string BindToName(Type type, DebugContext debugContext = null) => TypeNames.GetName(type);

        public override Type BindToType(string typeName, DebugContext debugContext = null) => TypeNames.Resolve(typeName);

        public override bool ContainsType(string typeName)
        {
            try
            {
                return TypeNames.Resolve(typeName) != null;
            }
            catch (InvalidOperationException)
            {
                return false;
            }
        }
    }
}

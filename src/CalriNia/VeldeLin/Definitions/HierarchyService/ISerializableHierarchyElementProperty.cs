/*
 * Converts a property value to bytes and back through a BinarySerializationProvider;
 * calledFromService is true when the argument is omitted.
 */
using CalriNia.VeldeLin.Definitions.Serialization;


namespace CalriNia.VeldeLin.Definitions.HierarchyService
{
    public interface ISerializableHierarchyElementProperty
    {
        byte[] ValueToBytes(BinarySerializationProvider serializationProvider);
        void SetValueFromBytes(BinarySerializationProvider serializationProvider, byte[] data, bool calledFromService = true);
    }
}

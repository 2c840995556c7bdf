using System;

namespace CalriNia.VeldeLin.Definitions.Serialization
{
    /// <summary>
    /// An object that writes itself to bytes and reads itself back with the binary serialization provider.
    /// </summary>
    public interface ISynchronizable
    {
        byte[] ToBytes(BinarySerializationProvider serializationProvider);

        void FromBytes(BinarySerializationProvider serializationProvider, ref ArraySegment<byte> bytes);
    }
}

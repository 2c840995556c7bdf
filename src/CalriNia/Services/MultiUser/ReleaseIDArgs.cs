/*
 * Message listing network ids a client gives back to the host. The payload is only the uint array
 * written by the serialization provider, and FromBytes reads it back while advancing the byte
 * segment.
 */
using System;
using CalriNia.VeldeLin.Definitions.Serialization;

namespace CalriNia.Services.MultiUser
{
    public class ReleaseIDArgs : ISynchronizable
    {
        public uint[] IDs;

        public ReleaseIDArgs() { }
        
        public ReleaseIDArgs(uint[] ids)
        {
            IDs = ids;
        }
        public byte[] ToBytes(BinarySerializationProvider serializationProvider)
        {
            return serializationProvider.ToBytes(IDs);
        }

        public void FromBytes(BinarySerializationProvider serializationProvider, ref ArraySegment<byte> bytes)
        {
            IDs = serializationProvider.ReadUIntArray(ref bytes);
        }
        
    }
}

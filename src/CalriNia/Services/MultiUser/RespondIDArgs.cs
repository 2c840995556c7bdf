/*
 * Host reply carrying the ids generated for one request. ImportID echoes the request's tag so the
 * client finds its pending batch. ToBytes writes ImportID before the id array, and FromBytes reads
 * them back in the same order.
 */
using System;
using CalriNia.VeldeLin.Definitions.Serialization;

namespace CalriNia.Services.MultiUser
{
    public class RespondIDArgs : ISynchronizable
    {
        public int ImportID;
        public uint[] IDs;

        public RespondIDArgs() { }

        public RespondIDArgs(int importID, uint[] ids)
        {
            ImportID = importID;
            IDs = ids;
        }
        
        public byte[] ToBytes(BinarySerializationProvider serializationProvider)
        {
            var bytes = serializationProvider.ToBytes(ImportID);
            var idsBytes = serializationProvider.ToBytes(IDs);

            var buffer = new ByteBuffer(bytes, idsBytes);
            
            return buffer.Array;
        }

        public void FromBytes(BinarySerializationProvider serializationProvider, ref ArraySegment<byte> bytes)
        {
            ImportID = serializationProvider.ReadInt(ref bytes);
            IDs = serializationProvider.ReadUIntArray(ref bytes);
        }
    }
}

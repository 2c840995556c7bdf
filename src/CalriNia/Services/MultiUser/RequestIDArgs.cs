/*
 * Message in which a client asks the host for Amount new network ids, tagged with ImportID so the
 * reply can be matched to the waiting batch. ToBytes writes ImportID and then Amount into one
 * buffer, and FromBytes must read them in that same order.
 */
using System;
using CalriNia.VeldeLin.Definitions.Serialization;

namespace CalriNia.Services.MultiUser
{
    public class RequestIDArgs : ISynchronizable
    {
        public int ImportID;

        public int Amount;
        public RequestIDArgs() { }

        public RequestIDArgs(int importID, int amount)
        {
            ImportID = importID;
            Amount = amount;
        }

        public byte[] ToBytes(BinarySerializationProvider serializationProvider)
        {
            var bytes = serializationProvider.ToBytes(ImportID);
            var amountBytes = serializationProvider.ToBytes(Amount);

            var buffer = new ByteBuffer(bytes, amountBytes);
            
            return buffer.Array;
        }

        public void FromBytes(BinarySerializationProvider serializationProvider, ref ArraySegment<byte> bytes)
        {
            ImportID = serializationProvider.ReadInt(ref bytes);
            Amount = serializationProvider.ReadInt(ref bytes);
        }
    }
}

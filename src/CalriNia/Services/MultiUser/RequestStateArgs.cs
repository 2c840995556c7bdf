using System;
using CalriNia.VeldeLin.Definitions.Serialization;

namespace CalriNia.Services.MultiUser
{
    /// <summary>
    /// Telling Local That Clouds Wants A InitialState For A Transform/Object
    /// </summary>
    public class RequestStateArgs : ISynchronizable
    {
        /// <summary>
        /// Carries no data: the payload is always one zero byte.
        /// </summary>
        public byte[] ToBytes(BinarySerializationProvider serializationProvider)
        {
            return new byte[1];
        }

        public void FromBytes(BinarySerializationProvider serializationProvider, ref ArraySegment<byte> bytes)
        {
            // Consumes that single byte so the segment moves past this message.
            serializationProvider.ReadByte(ref bytes);
        }
    }
}

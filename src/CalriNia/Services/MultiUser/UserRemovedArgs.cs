using System;
using CalriNia.VeldeLin.Definitions.Serialization;
using ArraySegment = System.ArraySegment<byte>;

namespace CalriNia.Services.MultiUser
{
    /// <summary>
    /// Network payload carrying only the id of the removed user.
    /// </summary>
    public class UserRemovedArgs : ISynchronizable
    {
        public int UserID;

        /// <summary>
        /// Leaves UserID at 0 until FromBytes fills it.
        /// </summary>
        public UserRemovedArgs()
        {
        }

        public UserRemovedArgs(int id)
        {
            UserID = id;
        }


        /// <summary>
        /// Serializes the class to bytes.
        /// </summary>
        /// <param name="serializationProvider"></param>
        /// <returns></returns>
        public byte[] ToBytes(BinarySerializationProvider serializationProvider)
        {
            // Writes exactly one int. FromBytes must read the same fields in the same order.
            return serializationProvider.ToBytes(UserID);
        }

        /// <summary>
        /// Deserializes the class from bytes.
        /// 
        /// Is expected to consume all bytes that where used.
        /// </summary>
        /// <param name="serializationProvider"></param>
        /// <returns></returns>
        public void FromBytes(BinarySerializationProvider serializationProvider, ref ArraySegment bytes)
        {
            UserID = serializationProvider.ReadInt(ref bytes);
        }
    }
}

/*
 * Holds the host's answer to a join request: the response type, then a connection id. ToBytes and
 * FromBytes keep that order, and the enum is written with ToBytes and read back with ReadEnum.
 */
using CalriNia.VeldeLin.Definitions.Serialization;
using System;

namespace CalriNia.Services.MultiUser
{
    public class SessionJoinResponseData : ISynchronizable
    {
        public int ConnectionId;
        public SessionJoinResponseType ResponseType;

        public SessionJoinResponseData()
        {

        }

        /// <summary>
        /// The parameter order matches the wire order: type first, then id.
        /// </summary>
        public SessionJoinResponseData(SessionJoinResponseType responseType, int connectionId)
        {
            ResponseType = responseType;
            ConnectionId = connectionId;
        }

        public byte[] ToBytes(BinarySerializationProvider serializationProvider)
        {
            var responseTypeBytes = serializationProvider.ToBytes(ResponseType);
            var connectionIdBytes = serializationProvider.ToBytes(ConnectionId);

            return new ByteBuffer( responseTypeBytes, connectionIdBytes).Array;
        }

        public void FromBytes(BinarySerializationProvider serializationProvider, ref ArraySegment<byte> bytes)
        {
            // The enum must be read before the int, mirroring ToBytes.
            ResponseType = serializationProvider.ReadEnum<SessionJoinResponseType>(ref bytes);
            ConnectionId = serializationProvider.ReadInt(ref bytes);
        }
    }
}

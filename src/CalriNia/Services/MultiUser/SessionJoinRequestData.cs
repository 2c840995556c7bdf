/*
 * Holds a client's join request: a request id, the requester's address and its display name.
 * ToBytes and FromBytes use that same order, and the address is nested as its own synchronizable.
 */
using System;
using CalriNia.VeldeLin.Definitions.Serialization;

namespace CalriNia.Services.MultiUser
{
    public class SessionJoinRequestData : ISynchronizable
    {
        /// <summary>
        /// Static and shared by all instances in the process. Each sending constructor takes the
        /// next value, so requests get 0, 1, 2 in turn.
        /// </summary>
        private static int _requestIdCounter = 0;

        public SerializedIpAddress Address;
        public string DisplayName;
        public int RequestId;

        /// <summary>
        /// Used when deserializing; RequestId stays 0 until FromBytes fills it.
        /// </summary>
        public SessionJoinRequestData()
        {

        }

        public SessionJoinRequestData(SerializedIpAddress address, string displayName)
        {
            RequestId = _requestIdCounter++;
            Address = address;
            DisplayName = displayName;
        }

        public byte[] ToBytes(BinarySerializationProvider serializationProvider)
        {
            var requestIdBytes = serializationProvider.ToBytes(RequestId);
            // Address must be set before serializing, because its own ToBytes is called directly.
            var addressBytes = Address.ToBytes(serializationProvider);
            var displayNameBytes = serializationProvider.ToBytes(DisplayName);

            return new ByteBuffer(requestIdBytes, addressBytes, displayNameBytes).Array;
        }

        public void FromBytes(BinarySerializationProvider serializationProvider, ref ArraySegment<byte> bytes)
        {
            RequestId = serializationProvider.ReadInt(ref bytes);
            Address = serializationProvider.ReadSynchronizable<SerializedIpAddress>(ref bytes);
            DisplayName = serializationProvider.ReadString(ref bytes);
        }
    }
}

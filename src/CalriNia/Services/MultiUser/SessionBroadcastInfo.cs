/*
 * A session announcement that carries the service version, session id, display name and host
 * address. ToBytes writes the three strings and then the address, which is nested as its own
 * synchronizable. FromBytes reads them back in the same order. Changing the order on one side
 * without the other would misread every field after the change.
 */
using CalriNia.VeldeLin.Definitions.Serialization;
using System;

namespace CalriNia.Services.MultiUser
{
    public class SessionBroadcastInfo : ISynchronizable
    {
        public string ServiceVersion;
        public string SessionId;
        public string DisplayName;
        public SerializedIpAddress Address;

        public SessionBroadcastInfo()
        {

        }

        public SessionBroadcastInfo(string serviceVersion, string sessionId, string displayName, SerializedIpAddress address)
        {
            ServiceVersion = serviceVersion;
            SessionId = sessionId;
            DisplayName = displayName;
            Address = address;
        }

        public byte[] ToBytes(BinarySerializationProvider serializationProvider)
        {
            var versionBytes = serializationProvider.ToBytes(ServiceVersion);
            var sessionIdBytes = serializationProvider.ToBytes(SessionId);
            var displayNameBytes = serializationProvider.ToBytes(DisplayName);
            // Address must be set before serializing, since its own ToBytes is called directly.
            var addressBytes = Address.ToBytes(serializationProvider);

            var buffer =  new ByteBuffer(versionBytes, sessionIdBytes, displayNameBytes, addressBytes);

            return buffer.Array;
        }

        public void FromBytes(BinarySerializationProvider serializationProvider, ref ArraySegment<byte> bytes)
        {
            ServiceVersion = serializationProvider.ReadString(ref bytes);
            SessionId = serializationProvider.ReadString(ref bytes);
            DisplayName = serializationProvider.ReadString(ref bytes);
            // The address is decoded as a nested synchronizable, matching the address's ToBytes on
            // the sending side.
            Address = serializationProvider.ReadSynchronizable<SerializedIpAddress>(ref bytes);
        }
    }
}

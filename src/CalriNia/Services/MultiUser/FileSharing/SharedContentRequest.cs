/*
 * Identifies one shared model by owner, holder and import id, adds a request id, and carries the
 * request arguments that Abort forwards to. The constructors are protected, so instances come from
 * derived types; the container overload copies owner, holder and import id from a RemoteModelData.
 * ToBytes writes owner, holder, import id, request id and then the arguments. FromBytes is virtual
 * and reads back only the four ids in that order, advancing the segment past them.
 */
using CalriNia.VeldeLin.Definitions.Serialization;
using CalriNia.Services.MultiUser.SubServices;
using System;
using UnityEngine;

namespace CalriNia.Services.MultiUser.FileSharing
{
    /// <summary>
    /// This is a more specific form of data request, in the sense that it can be used to request shared content.
    /// </summary>
    [Serializable]
    public class SharedContentRequest : ISynchronizable
    {
        public int OwnerId { get; protected set; }

        public int HolderId { get; protected set; }

        public int ImportId { get; protected set; }

        public uint RequestId { get; protected set; }

        private BaseSharedContentArgs _arguments;
        public BaseSharedContentArgs Arguments
        {
            get => _arguments;
            protected set => _arguments = value;
        }

        protected SharedContentRequest()
        { }

        protected SharedContentRequest(RemoteModelData container, uint requestId, BaseSharedContentArgs arguments)
            : this(container.Owner, container.Holder, container.ImportId, requestId, arguments)
        { }

        protected SharedContentRequest(int ownerId, int holderId, int importId, uint requestId, BaseSharedContentArgs arguments)
        {
            OwnerId = ownerId;
            HolderId = holderId;
            ImportId = importId;
            RequestId = requestId;
            _arguments = arguments;
        }

        public void Abort()
        {
            // Throws if no arguments were set, as after the parameterless constructor.
            _arguments.Abort();
        }

        public bool IsUniqueIdentifier(int holderId, int ownerId, int importId)
        {
            // Unlike the identity test on RemoteModelData, the holder must match as well as owner
            // and import id.
            return holderId == HolderId && ownerId == OwnerId && importId == ImportId;
        }

        public byte[] ToBytes(BinarySerializationProvider serializationProvider)
        {
            var ownderIdBytes = serializationProvider.ToBytes(OwnerId);
            var holderIdBytes = serializationProvider.ToBytes(HolderId);
            var importIdBytes = serializationProvider.ToBytes(ImportId);
            var requestIdBytes = serializationProvider.ToBytes(RequestId);
            var argumentsBytes = serializationProvider.ToBytes(_arguments);
            var byteBuffer = new ByteBuffer(ownderIdBytes, holderIdBytes, importIdBytes, requestIdBytes, argumentsBytes);

            return byteBuffer.Array;
        }

        public virtual void FromBytes(BinarySerializationProvider serializationProvider, ref ArraySegment<byte> bytes)
        {
            OwnerId = serializationProvider.ReadInt(ref bytes);
            HolderId = serializationProvider.ReadInt(ref bytes);
            ImportId = serializationProvider.ReadInt(ref bytes);
            RequestId = serializationProvider.ReadUInt(ref bytes);
        }
    }
}

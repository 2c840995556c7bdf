/*
 * Wraps an array of RemoteModelData records so the whole set travels as one synchronizable
 * message. Both constructors leave the array non-null, and null input becomes an empty array.
 * FromBytes replaces the array with the one the provider reads.
 */
using CalriNia.VeldeLin.Definitions.Serialization;
using CalriNia.Services.MultiUser.SubServices;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CalriNia.Services.MultiUser.FileSharing
{
    public class SharedContentContainerBundle : ISynchronizable
    {
        public RemoteModelData[] SharedContentContainers;

        public SharedContentContainerBundle()
        {
            SharedContentContainers = Array.Empty<RemoteModelData>();
        }

        public SharedContentContainerBundle(IReadOnlyList<RemoteModelData> collection)
        {
            SharedContentContainers = collection == null ? Array.Empty<RemoteModelData>() : collection.ToArray();
        }

        public byte[] ToBytes(BinarySerializationProvider serializationProvider)
        {
            // The cast succeeds because a RemoteModelData array converts covariantly to an
            // ISynchronizable array, which implements ICollection of ISynchronizable.
            return serializationProvider.ToBytes((ICollection<ISynchronizable>)SharedContentContainers);
        }

        public void FromBytes(BinarySerializationProvider serializationProvider, ref ArraySegment<byte> bytes)
        {
            SharedContentContainers = serializationProvider.ReadSynchronizableArray<RemoteModelData>(ref bytes);
        }
    }
}

/*
 * Wraps a single tree network ID as the payload of a full property-state request. ToBytes
 * serializes that uint as the only item in a ByteBuffer, and FromBytes reads one uint back.
 */
using System;
using CalriNia.VeldeLin.Definitions.Serialization;
using CalriNia.VeldeLin.Utilities.ArraySegmentUtils;

namespace CalriNia.Services.MultiUser
{
    public class HierarchyElementPropertyFullSyncRequest : ISynchronizable
    {
        /// <summary>
        /// Left at 0 by the parameterless constructor until FromBytes fills it.
        /// </summary>
        public uint TreeNetworkID;

        public HierarchyElementPropertyFullSyncRequest() { }
        public HierarchyElementPropertyFullSyncRequest(uint treeNetworkID)
        {
            TreeNetworkID = treeNetworkID;
        }

        public byte[] ToBytes(BinarySerializationProvider serializationProvider)
        {
            var treeNetworkIdBytes = serializationProvider.ToBytes(TreeNetworkID);
            var buffer = new ByteBuffer(treeNetworkIdBytes);
            return buffer.Array;
        }

        public void FromBytes(BinarySerializationProvider serializationProvider, ref ArraySegment<byte> bytes)
        {
            TreeNetworkID = serializationProvider.ReadUInt(ref bytes);
        }
    }
}

/*
 * One element's serialized value for one property type within a tree. Fields are written as int
 * type index, uint tree ID, uint element ID, then the raw value bytes with no length prefix.
 * FromBytes therefore takes every remaining byte as the value, so this object must be the last
 * item read from its segment.
 */
using System;
using CalriNia.VeldeLin.Definitions.Serialization;

namespace CalriNia.Services.MultiUser
{
    [Serializable]
    public class SynchronizableHierarchyElementProperty : ISynchronizable
    {
        /// <summary>
        /// Private setters: only the constructor and FromBytes assign these.
        /// </summary>
        public int HierarchyElementPropertyTypeIndex { get; private set; }
        public uint TreeNetworkId { get; private set; }
        public uint ElementNetworkId { get; private set; }
        public byte[] SerializedPropertyValue { get; private set; }

        public SynchronizableHierarchyElementProperty() { }

        public SynchronizableHierarchyElementProperty(int propertyTypeIndex, uint treeNetworkID, uint elementNetworkID, byte[] serializedPropertyValue)
        {
            HierarchyElementPropertyTypeIndex = propertyTypeIndex;
            TreeNetworkId = treeNetworkID;
            ElementNetworkId = elementNetworkID;
            SerializedPropertyValue = serializedPropertyValue;
        }

        public byte[] ToBytes(BinarySerializationProvider serializationProvider)
        {
            var hierarchyElementPropertyTypeIndexBytes = serializationProvider.ToBytes(HierarchyElementPropertyTypeIndex);
            var treeNetworkIdBytes = serializationProvider.ToBytes(TreeNetworkId);
            var elementNetworkIdBytes = serializationProvider.ToBytes(ElementNetworkId);

            var buffer = new ByteBuffer(hierarchyElementPropertyTypeIndexBytes, treeNetworkIdBytes, elementNetworkIdBytes, SerializedPropertyValue);
            return buffer.Array;
        }

        public void FromBytes(BinarySerializationProvider serializationProvider, ref ArraySegment<byte> bytes)
        {
            HierarchyElementPropertyTypeIndex = serializationProvider.ReadInt(ref bytes);
            TreeNetworkId = serializationProvider.ReadUInt(ref bytes);
            ElementNetworkId = serializationProvider.ReadUInt(ref bytes);
            // Copies all remaining bytes into a new array and leaves the segment's offset
            // unchanged.
            SerializedPropertyValue = bytes.ToArray();
        }
    }
}

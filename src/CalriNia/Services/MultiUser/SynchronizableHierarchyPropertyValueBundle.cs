/*
 * Groups changed values of one property type across the elements of a single tree, together with a
 * flag asking the host to forward them. Fields are written as uint tree ID, int type index, the
 * array of element values, then the bool flag. FromBytes reads them in that order. The relay flag
 * sits after the array, so it is read correctly only if reading the array consumes exactly the
 * array's bytes, which the length prefix on each element value allows.
 */
using System.Collections.Generic;
using CalriNia.VeldeLin.Definitions.Serialization;
using CalriNia.VeldeLin.Utilities.ArraySegmentUtils;

namespace CalriNia.Services.MultiUser
{
    public class SynchronizableHierarchyPropertyValueBundle : ISynchronizable
    {
        public uint TreeNetworkID;
        public int HierarchyElementPropertyTypeIndex;
        /// <summary>
        /// Left null by the parameterless constructor until FromBytes fills it.
        /// </summary>
        public SynchronizableHierarchyPropertyValue[] SerializedPropertyValues;
        public bool RelayToAllClients;

        public SynchronizableHierarchyPropertyValueBundle() { }

        public SynchronizableHierarchyPropertyValueBundle(uint treeNetworkID, int hierarchyElementPropertyTypeIndex, List<SynchronizableHierarchyPropertyValue> serializedPropertyValues, bool relayToOtherClients)
        {
            TreeNetworkID = treeNetworkID;
            HierarchyElementPropertyTypeIndex = hierarchyElementPropertyTypeIndex;
            // Copies the list into a new array, so later changes to the list do not alter the
            // bundle; the element objects themselves are shared.
            SerializedPropertyValues = serializedPropertyValues.ToArray();
            RelayToAllClients = relayToOtherClients;
        }
        public byte[] ToBytes(BinarySerializationProvider serializationProvider)
        {
            var treeNetworkIDBytes = serializationProvider.ToBytes(TreeNetworkID);
            var hierarchyElementPropertyTypeIndexBytes = serializationProvider.ToBytes(HierarchyElementPropertyTypeIndex);
            var serializedPropertyValuesBytes = serializationProvider.ToBytes(SerializedPropertyValues);
            var relayToOtherClientsBytes = serializationProvider.ToBytes(RelayToAllClients);

            var buffer = new ByteBuffer(treeNetworkIDBytes, hierarchyElementPropertyTypeIndexBytes, serializedPropertyValuesBytes, relayToOtherClientsBytes);
            return buffer.Array;
        }

        public void FromBytes(BinarySerializationProvider serializationProvider, ref System.ArraySegment<byte> bytes)
        {
            TreeNetworkID = serializationProvider.ReadUInt(ref bytes);
            HierarchyElementPropertyTypeIndex = serializationProvider.ReadInt(ref bytes);
            SerializedPropertyValues = serializationProvider.ReadSynchronizableArray<SynchronizableHierarchyPropertyValue>(ref bytes);
            // Read last, after the array has been consumed.
            RelayToAllClients = serializationProvider.ReadBool(ref bytes);
        }

    }
}

/*
 * Pairs a tree element's network ID with its serialized property value, written as uint ID, int
 * length, then the raw bytes. The length prefix lets several of these be read back to back from
 * one segment, as the bundle's array does. FromBytes checks the prefix against the remaining bytes
 * before copying.
 */
using System;
using CalriNia.VeldeLin.Definitions.Serialization;
using CalriNia.VeldeLin.Utilities.ArraySegmentUtils;

namespace CalriNia.Services.MultiUser
{
    [Serializable]
    public class SynchronizableHierarchyPropertyValue : ISynchronizable
    {
        public uint TreeElementNetworkID;
        public byte[] SerializedPropertyValue;

        /// <summary>
        /// Set only by FromBytes and holds the length it last read; ToBytes uses the array's own
        /// Length instead.
        /// </summary>
        private int _propertyValueArrayLength;

        public SynchronizableHierarchyPropertyValue() { }

        public SynchronizableHierarchyPropertyValue(uint treeElementNetworkID, byte[] serializedPropertyValue)
        {
            TreeElementNetworkID = treeElementNetworkID;
            SerializedPropertyValue = serializedPropertyValue;
        }

        public byte[] ToBytes(BinarySerializationProvider serializationProvider)
        {
            var elementNetworkIDBytes = serializationProvider.ToBytes(TreeElementNetworkID);
            // SerializedPropertyValue must be non-null here.
            var propertyValueArrayLengthBytes = serializationProvider.ToBytes(SerializedPropertyValue.Length);

            var buffer = new ByteBuffer(elementNetworkIDBytes, propertyValueArrayLengthBytes, SerializedPropertyValue);
            return buffer.Array;
        }

        public void FromBytes(BinarySerializationProvider serializationProvider, ref ArraySegment<byte> bytes)
        {
            TreeElementNetworkID = serializationProvider.ReadUInt(ref bytes);
            _propertyValueArrayLength = serializationProvider.ReadInt(ref bytes);
            // Example: a prefix of 12 with 8 bytes remaining throws instead of reading past the
            // message.
            if (_propertyValueArrayLength < 0 || _propertyValueArrayLength > bytes.Count)
            {
                throw new ArgumentOutOfRangeException(nameof(bytes), _propertyValueArrayLength, "Property value length exceeds the remaining message bytes.");
            }

            SerializedPropertyValue = new byte[_propertyValueArrayLength];
            Array.Copy(bytes.Array, bytes.Offset, SerializedPropertyValue, 0, _propertyValueArrayLength);
            // Advances past the value so the next array element or field starts at the correct
            // byte.
            bytes.Shift(_propertyValueArrayLength);
        }
    }
}

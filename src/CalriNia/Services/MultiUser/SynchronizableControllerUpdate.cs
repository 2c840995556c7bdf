/*
 * Envelope for one user's controller update: the connection ID, device model, controller ID and an
 * opaque byte payload. The wire layout is int, enum, int, a payload length and then the raw
 * payload. FromBytes reads the fields in that order and checks the length prefix against the bytes
 * that remain. The prefix lets the reader find where the payload ends.
 */
using System;
using CalriNia.VeldeLin.Definitions.PlatformProvider;
using CalriNia.VeldeLin.Definitions.Serialization;
using CalriNia.VeldeLin.Utilities.ArraySegmentUtils;

namespace CalriNia.Services.MultiUser
{
    public class SynchronizableControllerUpdate : ISynchronizable
    {
        public int UserConnectionID;
        public DeviceModel ControllerDeviceModel;
        public int ControllerID;
        /// <summary>
        /// Must be non-null for ToBytes, which reads its Length.
        /// </summary>
        public byte[] SynchronizedData;

        public SynchronizableControllerUpdate() { }
        public SynchronizableControllerUpdate(int userConnectionId, DeviceModel controllerDeviceModel, int controllerId, byte[] synchronizedData)
        {
            UserConnectionID = userConnectionId;
            ControllerDeviceModel = controllerDeviceModel;
            ControllerID = controllerId;
            SynchronizedData = synchronizedData;
        }

        public byte[] ToBytes(BinarySerializationProvider serializationProvider)
        {
            var userConnectionIdBytes = serializationProvider.ToBytes(UserConnectionID);
            var controllerDeviceModelBytes = serializationProvider.ToBytes(ControllerDeviceModel);
            var controllerIdBytes = serializationProvider.ToBytes(ControllerID);
            var syncDataLengthBytes = serializationProvider.ToBytes(SynchronizedData.Length);

            var buffer = new ByteBuffer(userConnectionIdBytes, controllerDeviceModelBytes, controllerIdBytes, syncDataLengthBytes, SynchronizedData);
            return buffer.Array;
        }

        public void FromBytes(BinarySerializationProvider serializationProvider, ref ArraySegment<byte> bytes)
        {
            UserConnectionID = serializationProvider.ReadInt(ref bytes);
            ControllerDeviceModel = serializationProvider.ReadEnum<DeviceModel>(ref bytes);
            ControllerID = serializationProvider.ReadInt(ref bytes);
            var syncDataLength = serializationProvider.ReadInt(ref bytes);
            // Example: a prefix of 40 with only 30 bytes left throws; a negative prefix is
            // rejected the same way, before any allocation.
            if (syncDataLength < 0 || syncDataLength > bytes.Count)
            {
                throw new ArgumentOutOfRangeException(nameof(bytes), syncDataLength, "Synchronized data length exceeds the remaining message bytes.");
            }

            SynchronizedData = new byte[syncDataLength];
            // Copies from the segment's current offset, and Shift then moves the segment past the
            // payload so later reads on it start after these bytes.
            Array.Copy(bytes.Array, bytes.Offset, SynchronizedData, 0, syncDataLength);

            bytes.Shift(syncDataLength);
        }
    }
}

/*
 * Wraps a device sensor's state for network messages; NetworkSerialize reads or writes the field
 * depending on the serializer's direction.
 */
using Unity.Netcode;

namespace _Absorber.Core.Devices.Messages.MessageStructs
{
    /// <summary>
    /// A device sensor's state.
    /// </summary>
    public struct NetworkedSensorState : INetworkSerializable
    {
        public State sensorState;

        public void NetworkSerialize<T>(BufferSerializer<T> serializer) where T : IReaderWriter
        {
            serializer.SerializeValue(ref sensorState);
        }
    }
}

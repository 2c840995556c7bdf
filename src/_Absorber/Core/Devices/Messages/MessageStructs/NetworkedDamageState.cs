/*
 * Wraps a device's damage state for network messages; the one NetworkSerialize method both writes
 * and reads the field.
 */
using Unity.Netcode;

namespace _Absorber.Core.Devices.Messages.MessageStructs
{
    /// <summary>
    /// A device's damage state.
    /// </summary>
    public struct NetworkedDamageState : INetworkSerializable
    {
        public DamageState damageState;

        public void NetworkSerialize<T>(BufferSerializer<T> serializer) where T : IReaderWriter
        {
            serializer.SerializeValue(ref damageState);
        }
    }
}

using Unity.Netcode;

namespace _Absorber.Core.Devices.Messages.MessageStructs
{
    /// <summary>
    /// A device's force identifier (the osproto force type as a byte).
    /// </summary>
    public struct NetworkedForceIdentifier : INetworkSerializable
    {
        public byte forceIdentifier;

        public void NetworkSerialize<T>(BufferSerializer<T> serializer) where T : IReaderWriter
        {
            serializer.SerializeValue(ref forceIdentifier);
        }
    }
}

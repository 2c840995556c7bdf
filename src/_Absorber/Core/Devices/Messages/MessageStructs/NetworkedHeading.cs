using Unity.Netcode;

namespace _Absorber.Core.Devices.Messages.MessageStructs
{
    /// <summary>
    /// A device's compass heading in degrees, taken from its position message.
    /// </summary>
    public struct NetworkedHeading : INetworkSerializable
    {
        public float heading;

        public void NetworkSerialize<T>(BufferSerializer<T> serializer) where T : IReaderWriter
        {
            serializer.SerializeValue(ref heading);
        }
    }
}

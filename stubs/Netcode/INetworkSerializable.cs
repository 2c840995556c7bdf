// Stand-in for Unity.Netcode.INetworkSerializable (Netcode for GameObjects): a type that writes/reads itself through a BufferSerializer.
namespace Unity.Netcode
{
    public interface INetworkSerializable
    {
        void NetworkSerialize<T>(BufferSerializer<T> serializer) where T : IReaderWriter;
    }
}

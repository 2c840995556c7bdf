// Stand-in for Unity.Netcode.INetworkSerializeByMemcpy (Netcode for GameObjects): marks an unmanaged struct that is sent as its raw bytes.
namespace Unity.Netcode
{
    public interface INetworkSerializeByMemcpy
    {
    }
}

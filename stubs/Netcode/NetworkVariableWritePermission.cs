// Stand-in for Unity.Netcode.NetworkVariableWritePermission (Netcode for GameObjects): who may write a NetworkVariable.
namespace Unity.Netcode
{
    public enum NetworkVariableWritePermission
    {
        Server,
        Owner
    }
}

// Stand-in for Unity.Netcode.NetworkVariableReadPermission (Netcode for GameObjects): who may read a NetworkVariable.
namespace Unity.Netcode
{
    public enum NetworkVariableReadPermission
    {
        Everyone,
        Owner
    }
}

namespace Unity.Netcode
{
    /// <summary>
    /// The Absorber's NetworkVariable: the same value, permissions and OnValueChanged, readable by
    /// everyone and written by the server unless the caller says otherwise.
    /// </summary>
    public class NetworkAbsVariable<T> : NetworkVariable<T>
    {
        public NetworkAbsVariable(T value = default,
            NetworkVariableReadPermission readPerm = NetworkVariableReadPermission.Everyone,
            NetworkVariableWritePermission writePerm = NetworkVariableWritePermission.Server)
            : base(value, readPerm, writePerm)
        {
        }
    }
}

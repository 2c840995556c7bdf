namespace _Absorber.Core.Network.Utils
{
    /// <summary>
    /// AbsNetworkBehaviour whose fields Odin serializes (interfaces, dictionaries, [OdinSerialize]
    /// properties), the network counterpart of SerializedMonoBehaviour.
    /// </summary>
    public class SerializedNetworkBehaviour : AbsNetworkBehaviour
    {
    }
}

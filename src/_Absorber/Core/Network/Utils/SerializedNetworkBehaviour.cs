using Sirenix.Serialization;
using UnityEngine;

namespace _Absorber.Core.Network.Utils
{
    /// <summary>
    /// A network behaviour whose members the engine cannot serialize (interfaces, dictionaries, [OdinSerialize]) travel in
    /// Odin's serialization data, as a SerializedMonoBehaviour's do.
    /// </summary>
    public class SerializedNetworkBehaviour : AbsNetworkBehaviour, ISerializationCallbackReceiver
    {
        [SerializeField, HideInInspector]
        private SerializationData serializationData;

        void ISerializationCallbackReceiver.OnBeforeSerialize() => UnitySerializationUtility.SerializeUnityObject(this, ref serializationData);

        void ISerializationCallbackReceiver.OnAfterDeserialize() => UnitySerializationUtility.DeserializeUnityObject(this, ref serializationData);
    }
}

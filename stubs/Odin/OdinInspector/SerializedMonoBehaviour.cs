// Stand-in for Odin's Sirenix.OdinInspector.SerializedMonoBehaviour: a MonoBehaviour whose Odin-only members travel in its SerializationData when the engine serializes it.
using Sirenix.Serialization;
using UnityEngine;

namespace Sirenix.OdinInspector
{
    public abstract class SerializedMonoBehaviour : MonoBehaviour, ISerializationCallbackReceiver
    {
        [SerializeField, HideInInspector]
        SerializationData serializationData;

        /// <summary>Engine serialization callback: writes the Odin-only members into the serialization data.</summary>
        protected virtual void OnBeforeSerialize()
        {
            UnitySerializationUtility.SerializeUnityObject(this, ref serializationData);
        }

        /// <summary>Engine serialization callback: reads the Odin-only members back.</summary>
        protected virtual void OnAfterDeserialize()
        {
            UnitySerializationUtility.DeserializeUnityObject(this, ref serializationData);
        }

        void ISerializationCallbackReceiver.OnBeforeSerialize() => OnBeforeSerialize();

        void ISerializationCallbackReceiver.OnAfterDeserialize() => OnAfterDeserialize();
    }
}

// Stand-in for Odin's Sirenix.OdinInspector.SerializedScriptableObject: a ScriptableObject whose Odin-only members travel in its SerializationData when the engine serializes it.
using Sirenix.Serialization;
using UnityEngine;

namespace Sirenix.OdinInspector
{
    public abstract class SerializedScriptableObject : ScriptableObject, ISerializationCallbackReceiver
    {
        [SerializeField, HideInInspector]
        SerializationData serializationData;

        protected virtual void OnBeforeSerialize()
        {
            UnitySerializationUtility.SerializeUnityObject(this, ref serializationData);
        }

        protected virtual void OnAfterDeserialize()
        {
            UnitySerializationUtility.DeserializeUnityObject(this, ref serializationData);
        }

        void ISerializationCallbackReceiver.OnBeforeSerialize() => OnBeforeSerialize();

        void ISerializationCallbackReceiver.OnAfterDeserialize() => OnAfterDeserialize();
    }
}

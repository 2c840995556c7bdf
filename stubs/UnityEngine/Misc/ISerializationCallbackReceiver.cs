// Stand-in for Unity's UnityEngine.ISerializationCallbackReceiver (core module): hooks around serialization; JsonUtility calls them.
namespace UnityEngine
{
    public interface ISerializationCallbackReceiver
    {
        void OnBeforeSerialize();

        void OnAfterDeserialize();
    }
}

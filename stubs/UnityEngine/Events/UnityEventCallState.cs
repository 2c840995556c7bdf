// Stand-in for Unity's UnityEngine.Events.UnityEventCallState and PersistentListenerMode (core module).
namespace UnityEngine.Events
{
    public enum UnityEventCallState
    {
        Off = 0,
        EditorAndRuntime = 1,
        RuntimeOnly = 2
    }

    public enum PersistentListenerMode
    {
        EventDefined,
        Void,
        Object,
        Int,
        Float,
        String,
        Bool
    }
}

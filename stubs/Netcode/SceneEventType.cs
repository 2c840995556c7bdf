// Stand-in for Unity.Netcode.SceneEventType (Netcode for GameObjects): kinds of network scene events.
namespace Unity.Netcode
{
    public enum SceneEventType : byte
    {
        Load,
        Unload,
        Synchronize,
        ReSynchronize,
        LoadEventCompleted,
        UnloadEventCompleted,
        LoadComplete,
        UnloadComplete,
        SynchronizeComplete,
        ActiveSceneChanged,
        ObjectSceneChanged
    }
}

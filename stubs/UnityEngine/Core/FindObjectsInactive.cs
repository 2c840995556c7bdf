// Stand-in for Unity's UnityEngine.FindObjectsInactive / FindObjectsSortMode (core module): options of the Find*ByType calls.
namespace UnityEngine
{
    public enum FindObjectsInactive
    {
        Exclude,
        Include
    }

    public enum FindObjectsSortMode
    {
        None,
        InstanceID
    }
}

// Stand-in for Unity's UnityEngine.SendMessageOptions (core module).
namespace UnityEngine
{
    public enum SendMessageOptions
    {
        RequireReceiver,
        DontRequireReceiver
    }
}

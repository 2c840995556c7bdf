// Stand-in for Unity's UnityEngine.LogOption (core module).
namespace UnityEngine
{
    public enum LogOption
    {
        None = 0,
        NoStacktrace = 1
    }
}

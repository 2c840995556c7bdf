// Stand-in for Unity's UnityEngine.WaitForEndOfFrame (core module): a coroutine resumes at the end of the current frame.
namespace UnityEngine
{
    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }
}

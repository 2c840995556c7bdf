// Stand-in for Unity's UnityEngine.YieldInstruction (core module): base of the values a coroutine yields to wait.
namespace UnityEngine
{
    public class YieldInstruction
    {
    }
}

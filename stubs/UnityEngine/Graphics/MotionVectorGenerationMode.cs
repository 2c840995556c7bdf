// Stand-in for Unity's UnityEngine.MotionVectorGenerationMode (core module).
namespace UnityEngine
{
    public enum MotionVectorGenerationMode
    {
        Camera = 0,
        Object = 1,
        ForceNoMotion = 2
    }
}

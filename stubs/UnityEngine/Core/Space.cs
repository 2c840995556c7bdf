// Stand-in for Unity's UnityEngine.Space (core module): world or self coordinates for Transform moves.
namespace UnityEngine
{
    public enum Space
    {
        World = 0,
        Self = 1
    }
}

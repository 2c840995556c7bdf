// Stand-in for Unity.Burst.FloatMode (com.unity.burst): Burst float mode, recorded only.
namespace Unity.Burst
{
    public enum FloatMode
    {
        Default = 0,
        Strict = 1,
        Deterministic = 2,
        Fast = 3
    }
}

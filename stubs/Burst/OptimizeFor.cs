// Stand-in for Unity.Burst.OptimizeFor (com.unity.burst): Burst optimization goal, recorded only.
namespace Unity.Burst
{
    public enum OptimizeFor
    {
        Default = 0,
        Performance = 1,
        Size = 2,
        FastCompilation = 3,
        Balanced = 4
    }
}

// Stand-in for UniTask's Cysharp.Threading.Tasks.DelayType: which clock a Delay counts on.
namespace Cysharp.Threading.Tasks
{
    public enum DelayType
    {
        DeltaTime,
        UnscaledDeltaTime,
        Realtime,
    }
}

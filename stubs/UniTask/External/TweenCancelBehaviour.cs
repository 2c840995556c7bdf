// Stand-in for UniTask's DOTween integration, Cysharp.Threading.Tasks.TweenCancelBehaviour: what a canceled await does to its tween and to the await.
namespace Cysharp.Threading.Tasks
{
    public enum TweenCancelBehaviour
    {
        Kill,
        KillWithCompleteCallback,
        Complete,
        CompleteWithSequenceCallback,
        CancelAwait,
        KillAndCancelAwait,
        KillWithCompleteCallbackAndCancelAwait,
        CompleteAndCancelAwait,
        CompleteWithSequenceCallbackAndCancelAwait,
    }
}

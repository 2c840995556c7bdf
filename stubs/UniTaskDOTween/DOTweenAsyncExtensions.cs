// Stand-in for UniTask's DOTween integration (Cysharp.Threading.Tasks, UniTask.DOTween): awaiting a tween until it completes or is killed.
using System.Threading;
using System.Threading.Tasks;
using DG.Tweening;

namespace Cysharp.Threading.Tasks
{
    public static class DOTweenAsyncExtensions
    {
        /// <summary>Completes when the tween completes or is killed; on cancellation applies <paramref name="tweenCancelBehaviour"/>.</summary>
        public static UniTask ToUniTask(this Tween tween, TweenCancelBehaviour tweenCancelBehaviour = TweenCancelBehaviour.Kill, CancellationToken cancellationToken = default)
        {
            if (tween == null || !tween.active) return new UniTask(Task.CompletedTask);
            var source = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            CancellationTokenRegistration registration = default;
            tween.Ended += _ =>
            {
                registration.Dispose();
                source.TrySetResult(true);
            };
            if (cancellationToken.CanBeCanceled)
            {
                registration = cancellationToken.Register(() =>
                {
                    switch (tweenCancelBehaviour)
                    {
                        case TweenCancelBehaviour.Kill:
                        case TweenCancelBehaviour.KillAndCancelAwait:
                            tween.Kill();
                            break;
                        case TweenCancelBehaviour.KillWithCompleteCallback:
                        case TweenCancelBehaviour.KillWithCompleteCallbackAndCancelAwait:
                            tween.onComplete?.Invoke();
                            tween.Kill();
                            break;
                        case TweenCancelBehaviour.Complete:
                        case TweenCancelBehaviour.CompleteAndCancelAwait:
                        case TweenCancelBehaviour.CompleteWithSequenceCallback:
                        case TweenCancelBehaviour.CompleteWithSequenceCallbackAndCancelAwait:
                            tween.Complete();
                            break;
                    }
                    var cancelAwait = tweenCancelBehaviour == TweenCancelBehaviour.CancelAwait
                                      || tweenCancelBehaviour.ToString().EndsWith("CancelAwait");
                    if (cancelAwait) source.TrySetCanceled(cancellationToken);
                    else source.TrySetResult(true);
                });
            }
            return new UniTask(source.Task);
        }

        public static UniTask.Awaiter GetAwaiter(this Tween tween) => tween.ToUniTask().GetAwaiter();
    }
}

// Stand-in for UniTask's DOTween integration, Cysharp.Threading.Tasks.DOTweenAsyncExtensions: awaiting a tween until it completes or is killed (checked each frame), with cancel behaviours.
using System;
using System.Threading;
using System.Threading.Tasks;
using DG.Tweening;

namespace Cysharp.Threading.Tasks
{
    public static class DOTweenAsyncExtensions
    {
        public static UniTask.Awaiter GetAwaiter(this Tween tween) => tween.ToUniTask().GetAwaiter();

        public static UniTask WithCancellation(this Tween tween, CancellationToken cancellationToken)
            => tween.ToUniTask(TweenCancelBehaviour.Kill, cancellationToken);

        public static UniTask ToUniTask(this Tween tween, TweenCancelBehaviour tweenCancelBehaviour = TweenCancelBehaviour.Kill,
            CancellationToken cancellationToken = default)
        {
            if (tween == null) throw new ArgumentNullException(nameof(tween));
            if (!tween.IsActive() || tween.IsComplete()) return UniTask.CompletedTask;
            var source = new TaskCompletionSource<bool>();
            PlayerLoopHelper.AddAction(PlayerLoopTiming.Update, () =>
            {
                if (source.Task.IsCompleted) return false;
                if (cancellationToken.IsCancellationRequested)
                {
                    if (Cancel(tween, tweenCancelBehaviour)) source.TrySetCanceled(cancellationToken);
                    else source.TrySetResult(true);
                    return false;
                }
                // In this stub the end of the tween is found by polling at each Update, so the
                // await ends at the first Update after the tween ends, and a canceled token is
                // only seen there too. UniTask instead completes the await from the tween's kill
                // callback and a token registration.
                if (tween.IsActive() && !tween.IsComplete()) return true;
                source.TrySetResult(true);
                return false;
            });
            return new UniTask(source.Task);
        }

        /// <summary>Applies the behaviour to the tween; true when the await is to end as canceled.</summary>
        static bool Cancel(Tween tween, TweenCancelBehaviour behaviour)
        {
            switch (behaviour)
            {
                case TweenCancelBehaviour.Kill:
                    tween.Kill(false);
                    return false;
                case TweenCancelBehaviour.KillWithCompleteCallback:
                    tween.Kill(true);
                    return false;
                case TweenCancelBehaviour.Complete:
                case TweenCancelBehaviour.CompleteWithSequenceCallback:
                    tween.Complete();
                    return false;
                case TweenCancelBehaviour.KillAndCancelAwait:
                    tween.Kill(false);
                    return true;
                case TweenCancelBehaviour.KillWithCompleteCallbackAndCancelAwait:
                    tween.Kill(true);
                    return true;
                case TweenCancelBehaviour.CompleteAndCancelAwait:
                case TweenCancelBehaviour.CompleteWithSequenceCallbackAndCancelAwait:
                    tween.Complete();
                    return true;
                default:
                    return true;
            }
        }
    }
}

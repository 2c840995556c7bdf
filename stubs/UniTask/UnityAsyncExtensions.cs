// Stand-in for UniTask's Cysharp.Threading.Tasks.UnityAsyncExtensions: awaiting the engine's AsyncOperations (completed by its frame loop), with cancellation.
using System;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;

namespace Cysharp.Threading.Tasks
{
    public static class UnityAsyncExtensions
    {
        public static UniTask.Awaiter GetAwaiter(this AsyncOperation asyncOperation) => asyncOperation.ToUniTask().GetAwaiter();

        public static UniTask WithCancellation(this AsyncOperation asyncOperation, CancellationToken cancellationToken)
            => asyncOperation.ToUniTask(null, PlayerLoopTiming.Update, cancellationToken);

        /// <summary>Completes when the engine finishes the operation (on its main thread); progress is reported every frame until then.</summary>
        public static UniTask ToUniTask(this AsyncOperation asyncOperation, IProgress<float> progress = null,
            PlayerLoopTiming timing = PlayerLoopTiming.Update, CancellationToken cancellationToken = default, bool cancelImmediately = false)
        {
            if (asyncOperation == null) throw new ArgumentNullException(nameof(asyncOperation));
            if (cancellationToken.IsCancellationRequested) return UniTask.FromCanceled(cancellationToken);
            if (asyncOperation.isDone) return UniTask.CompletedTask;
            return new UniTask(Await(asyncOperation, progress, timing, cancellationToken, cancelImmediately));
        }

        public static UniTask<UnityEngine.Object>.Awaiter GetAwaiter(this ResourceRequest request) => request.ToUniTask().GetAwaiter();

        public static UniTask<UnityEngine.Object> WithCancellation(this ResourceRequest request, CancellationToken cancellationToken)
            => request.ToUniTask(null, PlayerLoopTiming.Update, cancellationToken);

        public static UniTask<UnityEngine.Object> ToUniTask(this ResourceRequest request, IProgress<float> progress = null,
            PlayerLoopTiming timing = PlayerLoopTiming.Update, CancellationToken cancellationToken = default, bool cancelImmediately = false)
        {
            // Unlike UniTask, no null or cancellation check comes first, so a null request throws
            // NullReferenceException, and a finished request yields its asset even when the token
            // is already cancelled.
            if (request.isDone) return UniTask.FromResult(request.asset);
            return new UniTask<UnityEngine.Object>(Then(Await(request, progress, timing, cancellationToken, cancelImmediately), () => request.asset));
        }

        static async Task<T> Then<T>(Task wait, Func<T> result)
        {
            await wait.ConfigureAwait(false);
            return result();
        }

        internal static Task Await(AsyncOperation operation, IProgress<float> progress, PlayerLoopTiming timing,
            CancellationToken cancellationToken, bool cancelImmediately)
        {
            var source = new TaskCompletionSource<bool>();
            operation.completed += _ => source.TrySetResult(true);
            if (cancelImmediately && cancellationToken.CanBeCanceled)
            {
                cancellationToken.Register(() => source.TrySetCanceled(cancellationToken));
            }
            if (progress != null || cancellationToken.CanBeCanceled)
            {
                PlayerLoopHelper.AddAction(timing, () =>
                {
                    if (source.Task.IsCompleted) return false;
                    if (cancellationToken.IsCancellationRequested)
                    {
                        source.TrySetCanceled(cancellationToken);
                        return false;
                    }
                    progress?.Report(operation.progress);
                    return !operation.isDone;
                });
            }
            return source.Task;
        }
    }
}

// Stand-in for UniTask's Addressables integration, Cysharp.Threading.Tasks.AddressablesAsyncExtensions: awaiting an AsyncOperationHandle; a failed operation throws its exception.
using System;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine.ResourceManagement.AsyncOperations;

namespace Cysharp.Threading.Tasks
{
    public static class AddressablesAsyncExtensions
    {
        public static UniTask.Awaiter GetAwaiter(this AsyncOperationHandle handle) => handle.ToUniTask().GetAwaiter();

        public static UniTask WithCancellation(this AsyncOperationHandle handle, CancellationToken cancellationToken)
            => handle.ToUniTask(null, PlayerLoopTiming.Update, cancellationToken);

        public static UniTask ToUniTask(this AsyncOperationHandle handle, IProgress<float> progress = null,
            PlayerLoopTiming timing = PlayerLoopTiming.Update, CancellationToken cancellationToken = default)
        {
            if (cancellationToken.IsCancellationRequested) return UniTask.FromCanceled(cancellationToken);
            if (!handle.IsValid()) return UniTask.CompletedTask;
            return new UniTask(Await(handle, progress, timing, cancellationToken));
        }

        public static UniTask<T>.Awaiter GetAwaiter<T>(this AsyncOperationHandle<T> handle) => handle.ToUniTask().GetAwaiter();

        public static UniTask<T> WithCancellation<T>(this AsyncOperationHandle<T> handle, CancellationToken cancellationToken)
            => handle.ToUniTask(null, PlayerLoopTiming.Update, cancellationToken);

        public static UniTask<T> ToUniTask<T>(this AsyncOperationHandle<T> handle, IProgress<float> progress = null,
            PlayerLoopTiming timing = PlayerLoopTiming.Update, CancellationToken cancellationToken = default)
        {
            if (cancellationToken.IsCancellationRequested) return UniTask.FromCanceled<T>(cancellationToken);
            if (!handle.IsValid()) return UniTask.FromResult(default(T));
            return new UniTask<T>(AwaitResult(handle, progress, timing, cancellationToken));
        }

        static async Task<T> AwaitResult<T>(AsyncOperationHandle<T> handle, IProgress<float> progress, PlayerLoopTiming timing, CancellationToken cancellationToken)
        {
            await Await(handle, progress, timing, cancellationToken).ConfigureAwait(false);
            return handle.Result;
        }

        /// <summary>Waits (checked each frame at the timing) until the operation is done; a failed one throws its exception.</summary>
        static Task Await(AsyncOperationHandle handle, IProgress<float> progress, PlayerLoopTiming timing, CancellationToken cancellationToken)
        {
            var source = new TaskCompletionSource<bool>();
            void Finish()
            {
                if (handle.IsValid() && handle.Status == AsyncOperationStatus.Failed)
                {
                    source.TrySetException(handle.OperationException ?? new Exception("Addressables operation '" + handle.DebugName + "' failed."));
                }
                else
                {
                    source.TrySetResult(true);
                }
            }

            if (handle.IsDone)
            {
                Finish();
                return source.Task;
            }
            PlayerLoopHelper.AddAction(timing, () =>
            {
                if (source.Task.IsCompleted) return false;
                if (cancellationToken.IsCancellationRequested)
                {
                    source.TrySetCanceled(cancellationToken);
                    return false;
                }
                progress?.Report(handle.PercentComplete);
                if (!handle.IsDone) return true;
                Finish();
                return false;
            });
            return source.Task;
        }
    }
}

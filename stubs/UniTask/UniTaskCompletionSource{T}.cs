// Stand-in for UniTask's Cysharp.Threading.Tasks.UniTaskCompletionSource<T>: a UniTask<T> completed by hand.
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Cysharp.Threading.Tasks
{
    public class UniTaskCompletionSource<T> : IPromise<T>
    {
        readonly TaskCompletionSource<T> source = new TaskCompletionSource<T>();

        public UniTask<T> Task => new UniTask<T>(source.Task);

        public UniTaskStatus GetStatus(short token = 0) => UniTask.ToStatus(source.Task);

        public UniTaskStatus UnsafeGetStatus() => UniTask.ToStatus(source.Task);

        public bool TrySetResult(T result) => source.TrySetResult(result);

        /// <summary>The result of a completed source (throws its exception or cancellation otherwise).</summary>
        public T GetResult(short token)
        {
            if (!source.Task.IsCompleted) throw new InvalidOperationException("UniTaskCompletionSource: not yet completed.");
            return source.Task.GetAwaiter().GetResult();
        }

        public bool TrySetCanceled(CancellationToken cancellationToken = default)
            => cancellationToken.IsCancellationRequested ? source.TrySetCanceled(cancellationToken) : source.TrySetCanceled();

        public bool TrySetException(Exception exception) => source.TrySetException(exception);
    }
}

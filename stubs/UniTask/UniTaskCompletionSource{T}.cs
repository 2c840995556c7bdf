// Stand-in for UniTask's Cysharp.Threading.Tasks.UniTaskCompletionSource<T>: a UniTask<T> completed by hand.
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Cysharp.Threading.Tasks
{
    public class UniTaskCompletionSource<T>
    {
        readonly TaskCompletionSource<T> source = new TaskCompletionSource<T>();

        public UniTask<T> Task => new UniTask<T>(source.Task);

        public UniTaskStatus GetStatus(short token = 0) => UniTask.ToStatus(source.Task);

        public UniTaskStatus UnsafeGetStatus() => UniTask.ToStatus(source.Task);

        public bool TrySetResult(T result) => source.TrySetResult(result);

        public bool TrySetCanceled(CancellationToken cancellationToken = default)
            => cancellationToken.IsCancellationRequested ? source.TrySetCanceled(cancellationToken) : source.TrySetCanceled();

        public bool TrySetException(Exception exception) => source.TrySetException(exception);
    }
}

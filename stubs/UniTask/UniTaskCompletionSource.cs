// Stand-in for UniTask's Cysharp.Threading.Tasks.UniTaskCompletionSource: a UniTask completed by hand.
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Cysharp.Threading.Tasks
{
    public class UniTaskCompletionSource : IPromise
    {
        readonly TaskCompletionSource<bool> source = new TaskCompletionSource<bool>();

        public UniTask Task => new UniTask(source.Task);

        public UniTaskStatus GetStatus(short token = 0) => UniTask.ToStatus(source.Task);

        public UniTaskStatus UnsafeGetStatus() => UniTask.ToStatus(source.Task);

        public bool TrySetResult() => source.TrySetResult(true);

        public void GetResult(short token)
        {
            if (!source.Task.IsCompleted) throw new InvalidOperationException("UniTaskCompletionSource: not yet completed.");
            source.Task.GetAwaiter().GetResult();
        }

        public bool TrySetCanceled(CancellationToken cancellationToken = default)
            => cancellationToken.IsCancellationRequested ? source.TrySetCanceled(cancellationToken) : source.TrySetCanceled();

        public bool TrySetException(Exception exception) => source.TrySetException(exception);
    }
}

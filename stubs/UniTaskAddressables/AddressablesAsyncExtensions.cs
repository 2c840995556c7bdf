// Stand-in for UniTask's Addressables integration (Cysharp.Threading.Tasks, UniTask.Addressables): awaiting Addressables operation handles.
using System.Threading;
using System.Threading.Tasks;
using UnityEngine.ResourceManagement.AsyncOperations;

namespace Cysharp.Threading.Tasks
{
    public static class AddressablesAsyncExtensions
    {
        public static UniTask ToUniTask(this AsyncOperationHandle handle, CancellationToken cancellationToken = default)
        {
            if (!handle.IsValid()) return new UniTask(Task.CompletedTask);
            if (handle.Status == AsyncOperationStatus.Failed) return new UniTask(Task.FromException(handle.OperationException));
            return new UniTask(Task.CompletedTask).AttachExternalCancellation(cancellationToken);
        }

        public static UniTask<T> ToUniTask<T>(this AsyncOperationHandle<T> handle, CancellationToken cancellationToken = default)
        {
            if (!handle.IsValid()) return new UniTask<T>(Task.FromResult(default(T)));
            if (handle.Status == AsyncOperationStatus.Failed) return new UniTask<T>(Task.FromException<T>(handle.OperationException));
            return new UniTask<T>(handle.Task).AttachExternalCancellation(cancellationToken);
        }

        public static UniTask WithCancellation(this AsyncOperationHandle handle, CancellationToken cancellationToken) => handle.ToUniTask(cancellationToken);

        public static UniTask<T> WithCancellation<T>(this AsyncOperationHandle<T> handle, CancellationToken cancellationToken) => handle.ToUniTask(cancellationToken);

        public static UniTask.Awaiter GetAwaiter(this AsyncOperationHandle handle) => handle.ToUniTask().GetAwaiter();

        public static UniTask<T>.Awaiter GetAwaiter<T>(this AsyncOperationHandle<T> handle) => handle.ToUniTask().GetAwaiter();
    }
}

// Stand-in for Unity Addressables' internal operation object (asset loading package): the shared state behind handle copies; operations finish when created.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace UnityEngine.ResourceManagement.AsyncOperations
{
    internal abstract class AsyncOperationBase
    {
        private readonly List<Action<AsyncOperationHandle>> _completed = new List<Action<AsyncOperationHandle>>();

        public AsyncOperationStatus Status { get; protected set; }
        public Exception OperationException { get; protected set; }
        public bool Released { get; set; }
        public abstract object ResultObject { get; }
        public bool IsDone => Status != AsyncOperationStatus.None;
        public string DebugName => GetType().Name.Replace("`1", "") + "<" + (ResultObject?.GetType().Name ?? "null") + ">";

        public void AddCompleted(Action<AsyncOperationHandle> callback)
        {
            if (callback == null) return;
            // A finished operation calls the handler at once, inside the subscription, here and in
            // AddTypedCompleted; Unity defers that call to a later update.
            if (IsDone) callback(new AsyncOperationHandle(this));
            else _completed.Add(callback);
        }

        public void RemoveCompleted(Action<AsyncOperationHandle> callback) => _completed.Remove(callback);

        protected void RaiseCompleted()
        {
            foreach (var callback in _completed.ToArray()) callback(new AsyncOperationHandle(this));
            _completed.Clear();
        }
    }

    internal sealed class AsyncOperation<T> : AsyncOperationBase
    {
        private readonly List<Action<AsyncOperationHandle<T>>> _typedCompleted = new List<Action<AsyncOperationHandle<T>>>();
        private readonly TaskCompletionSource<T> _task = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);

        public T Result { get; private set; }
        public override object ResultObject => Result;
        public Task<T> Task => _task.Task;

        public static AsyncOperation<T> Succeeded(T result)
        {
            var operation = new AsyncOperation<T>();
            operation.Complete(result, null);
            return operation;
        }

        public static AsyncOperation<T> Failed(Exception exception)
        {
            var operation = new AsyncOperation<T>();
            operation.Complete(default, exception);
            return operation;
        }

        public void Complete(T result, Exception exception)
        {
            Result = result;
            OperationException = exception;
            Status = exception == null ? AsyncOperationStatus.Succeeded : AsyncOperationStatus.Failed;
            _task.TrySetResult(result);
            foreach (var callback in _typedCompleted.ToArray()) callback(new AsyncOperationHandle<T>(this));
            _typedCompleted.Clear();
            RaiseCompleted();
        }

        public void AddTypedCompleted(Action<AsyncOperationHandle<T>> callback)
        {
            if (callback == null) return;
            if (IsDone) callback(new AsyncOperationHandle<T>(this));
            else _typedCompleted.Add(callback);
        }

        public void RemoveTypedCompleted(Action<AsyncOperationHandle<T>> callback) => _typedCompleted.Remove(callback);
    }
}

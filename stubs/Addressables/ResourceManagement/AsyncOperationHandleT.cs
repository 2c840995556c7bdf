// Stand-in for Unity Addressables' UnityEngine.ResourceManagement.AsyncOperations.AsyncOperationHandle<T> (asset loading package): a typed handle to an operation and its result.
using System;
using System.Threading.Tasks;

namespace UnityEngine.ResourceManagement.AsyncOperations
{
    public struct AsyncOperationHandle<TObject> : IEquatable<AsyncOperationHandle<TObject>>
    {
        internal readonly AsyncOperation<TObject> Operation;

        internal AsyncOperationHandle(AsyncOperation<TObject> operation)
        {
            Operation = operation;
        }

        public bool IsValid() => Operation != null && !Operation.Released;

        private AsyncOperation<TObject> Valid => IsValid() ? Operation : throw new Exception("Attempting to use an invalid operation handle");

        public AsyncOperationStatus Status => Valid.Status;
        public bool IsDone => !IsValid() || Operation.IsDone;
        /// <summary>
        /// Only 0 or 1 here, unlike Addressables, whose handle reports partial progress.
        /// </summary>
        public float PercentComplete => IsDone ? 1f : 0f;
        public Exception OperationException => Valid.OperationException;
        public TObject Result => Valid.Result;
        public string DebugName => Operation == null ? "InvalidHandle" : Operation.DebugName;
        public Task<TObject> Task => Valid.Task;

        public event Action<AsyncOperationHandle<TObject>> Completed
        {
            add => Valid.AddTypedCompleted(value);
            remove => Operation?.RemoveTypedCompleted(value);
        }

        /// <summary>
        /// Returns Result at once without waiting, unlike Addressables, which blocks until the
        /// operation finishes.
        /// </summary>
        public TObject WaitForCompletion() => Result;

        public static implicit operator AsyncOperationHandle(AsyncOperationHandle<TObject> handle) => new AsyncOperationHandle(handle.Operation);

        public bool Equals(AsyncOperationHandle<TObject> other) => ReferenceEquals(Operation, other.Operation);
        public override bool Equals(object obj) => obj is AsyncOperationHandle<TObject> other && Equals(other);
        public override int GetHashCode() => Operation?.GetHashCode() ?? 0;
    }
}

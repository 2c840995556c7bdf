// Stand-in for Unity Addressables' UnityEngine.ResourceManagement.AsyncOperations.AsyncOperationHandle (asset loading package): an untyped handle to an operation.
using System;
using System.Threading.Tasks;

namespace UnityEngine.ResourceManagement.AsyncOperations
{
    public struct AsyncOperationHandle : IEquatable<AsyncOperationHandle>
    {
        internal readonly AsyncOperationBase Operation;

        internal AsyncOperationHandle(AsyncOperationBase operation)
        {
            Operation = operation;
        }

        public bool IsValid() => Operation != null && !Operation.Released;

        private AsyncOperationBase Valid => IsValid() ? Operation : throw new Exception("Attempting to use an invalid operation handle");

        public AsyncOperationStatus Status => Valid.Status;
        public bool IsDone => !IsValid() || Operation.IsDone;
        /// <summary>
        /// Only 0 or 1 here, unlike Addressables, whose handle reports partial progress.
        /// </summary>
        public float PercentComplete => IsDone ? 1f : 0f;
        public Exception OperationException => Valid.OperationException;
        public object Result => Valid.ResultObject;
        public string DebugName => Operation == null ? "InvalidHandle" : Operation.DebugName;
        /// <summary>
        /// Already completed with the current Result, read when the property is read, unlike
        /// Addressables, whose task completes with the operation.
        /// </summary>
        public Task<object> Task => System.Threading.Tasks.Task.FromResult(Result);

        public event Action<AsyncOperationHandle> Completed
        {
            add => Valid.AddCompleted(value);
            remove => Operation?.RemoveCompleted(value);
        }

        /// <summary>
        /// Returns Result at once, unlike Addressables, which blocks until the operation finishes.
        /// </summary>
        public object WaitForCompletion() => Result;

        public AsyncOperationHandle<T> Convert<T>() =>
            Operation is AsyncOperation<T> typed ? new AsyncOperationHandle<T>(typed) : throw new InvalidCastException($"Operation result is not a {typeof(T)}.");

        public bool Equals(AsyncOperationHandle other) => ReferenceEquals(Operation, other.Operation);
        public override bool Equals(object obj) => obj is AsyncOperationHandle other && Equals(other);
        public override int GetHashCode() => Operation?.GetHashCode() ?? 0;
    }
}

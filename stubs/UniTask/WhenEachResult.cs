// Stand-in for UniTask's Cysharp.Threading.Tasks.WhenEachResult<T>: one task's outcome as yielded by UniTask.WhenEach.
using System;
using System.Runtime.ExceptionServices;

namespace Cysharp.Threading.Tasks
{
    public readonly struct WhenEachResult<T>
    {
        public T Result { get; }
        public Exception Exception { get; }

        public bool IsCompletedSuccessfully => Exception == null;
        public bool IsFaulted => Exception != null;

        public WhenEachResult(T result)
        {
            Result = result;
            Exception = null;
        }

        public WhenEachResult(Exception exception)
        {
            Result = default;
            Exception = exception ?? throw new ArgumentNullException(nameof(exception));
        }

        public void TryThrow()
        {
            if (IsFaulted) ExceptionDispatchInfo.Capture(Exception).Throw();
        }

        public T GetResult()
        {
            TryThrow();
            return Result;
        }
    }
}

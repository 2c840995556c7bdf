// Stand-in for UniTask's Cysharp.Threading.Tasks.CompilerServices.AsyncUniTaskMethodBuilder: builds the task of `async UniTask` methods.
using System;
using System.Runtime.CompilerServices;
using System.Security;

namespace Cysharp.Threading.Tasks.CompilerServices
{
    public struct AsyncUniTaskMethodBuilder
    {
        /// <summary>
        /// Each async UniTask method is backed by a plain Task here, while UniTask itself runs it
        /// on pooled promise objects.
        /// </summary>
        AsyncTaskMethodBuilder inner;

        public static AsyncUniTaskMethodBuilder Create() => new AsyncUniTaskMethodBuilder { inner = AsyncTaskMethodBuilder.Create() };

        public UniTask Task => new UniTask(inner.Task);

        public void SetException(Exception exception) => inner.SetException(exception);

        public void SetResult() => inner.SetResult();

        public void AwaitOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : INotifyCompletion
            where TStateMachine : IAsyncStateMachine
            => inner.AwaitOnCompleted(ref awaiter, ref stateMachine);

        [SecuritySafeCritical]
        public void AwaitUnsafeOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : ICriticalNotifyCompletion
            where TStateMachine : IAsyncStateMachine
            => inner.AwaitUnsafeOnCompleted(ref awaiter, ref stateMachine);

        public void Start<TStateMachine>(ref TStateMachine stateMachine) where TStateMachine : IAsyncStateMachine
            => inner.Start(ref stateMachine);

        public void SetStateMachine(IAsyncStateMachine stateMachine) => inner.SetStateMachine(stateMachine);
    }
}

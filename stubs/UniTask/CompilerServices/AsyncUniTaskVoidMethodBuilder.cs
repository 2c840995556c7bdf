// Stand-in for UniTask's Cysharp.Threading.Tasks.CompilerServices.AsyncUniTaskVoidMethodBuilder: runs `async UniTaskVoid` methods; their exceptions go to UniTaskScheduler.
using System;
using System.Runtime.CompilerServices;
using System.Security;

namespace Cysharp.Threading.Tasks.CompilerServices
{
    public struct AsyncUniTaskVoidMethodBuilder
    {
        AsyncTaskMethodBuilder inner;

        public static AsyncUniTaskVoidMethodBuilder Create() => new AsyncUniTaskVoidMethodBuilder { inner = AsyncTaskMethodBuilder.Create() };

        public UniTaskVoid Task => default;

        public void SetException(Exception exception)
        {
            UniTaskScheduler.PublishUnobservedTaskException(exception);
            inner.SetResult();
        }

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

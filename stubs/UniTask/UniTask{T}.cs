// Stand-in for UniTask's Cysharp.Threading.Tasks.UniTask<T>: an awaitable with a result, here carried by a Task<T> or a ready value.
using System;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Cysharp.Threading.Tasks.CompilerServices;

namespace Cysharp.Threading.Tasks
{
    [AsyncMethodBuilder(typeof(AsyncUniTaskMethodBuilder<>))]
    public readonly struct UniTask<T>
    {
        internal readonly Task<T> task;
        readonly T result;

        public UniTask(T result)
        {
            this.result = result;
            task = null;
        }

        public UniTask(Task<T> task)
        {
            this.task = task;
            result = default;
        }

        public UniTaskStatus Status => UniTask.ToStatus(task);

        public Awaiter GetAwaiter() => new Awaiter(this);

        public UniTask<(bool IsCanceled, T Result)> SuppressCancellationThrow()
        {
            if (task == null) return new UniTask<(bool, T)>((false, result));
            return new UniTask<(bool, T)>(SuppressCore(task));
        }

        static async Task<(bool, T)> SuppressCore(Task<T> t)
        {
            try
            {
                return (false, await t.ConfigureAwait(false));
            }
            catch (OperationCanceledException)
            {
                return (true, default);
            }
        }

        public UniTask<T> Preserve() => this;

        public Task<T> AsTask() => task ?? Task.FromResult(result);

        public static implicit operator UniTask(UniTask<T> self) => new UniTask(self.task);

        public override string ToString() => task == null ? "(" + result + ")" : "(" + Status + ")";

        public readonly struct Awaiter : ICriticalNotifyCompletion
        {
            readonly UniTask<T> owner;

            public Awaiter(UniTask<T> owner)
            {
                this.owner = owner;
            }

            public bool IsCompleted => owner.task == null || owner.task.IsCompleted;

            public T GetResult() => owner.task == null ? owner.result : owner.task.GetAwaiter().GetResult();

            public void OnCompleted(Action continuation)
            {
                if (owner.task == null) continuation();
                else AwaiterContinuation.Schedule(owner.task, continuation);
            }

            public void UnsafeOnCompleted(Action continuation)
            {
                if (owner.task == null) continuation();
                else AwaiterContinuation.Schedule(owner.task, continuation);
            }
        }
    }
}

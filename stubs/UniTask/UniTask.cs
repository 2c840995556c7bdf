// Stand-in for UniTask's Cysharp.Threading.Tasks.UniTask: an awaitable without result, here carried by a System.Threading.Tasks.Task.
using System;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Cysharp.Threading.Tasks.CompilerServices;

namespace Cysharp.Threading.Tasks
{
    [AsyncMethodBuilder(typeof(AsyncUniTaskMethodBuilder))]
    public readonly partial struct UniTask
    {
        internal readonly Task task;

        public UniTask(Task task)
        {
            this.task = task;
        }

        public UniTaskStatus Status => ToStatus(task);

        public Awaiter GetAwaiter() => new Awaiter(task);

        /// <summary>Awaits without throwing OperationCanceledException; the result says whether it was canceled.</summary>
        public UniTask<bool> SuppressCancellationThrow()
        {
            if (task == null || task.Status == TaskStatus.RanToCompletion) return new UniTask<bool>(false);
            return new UniTask<bool>(SuppressCore(task));
        }

        static async Task<bool> SuppressCore(Task t)
        {
            try
            {
                await t.ConfigureAwait(false);
                return false;
            }
            catch (OperationCanceledException)
            {
                return true;
            }
        }

        /// <summary>A task can be awaited many times here; kept for the callers.</summary>
        public UniTask Preserve() => this;

        public UniTask<AsyncUnit> AsAsyncUnitUniTask()
        {
            if (task == null) return new UniTask<AsyncUnit>(AsyncUnit.Default);
            return new UniTask<AsyncUnit>(AsUnit(task));
        }

        static async Task<AsyncUnit> AsUnit(Task t)
        {
            await t.ConfigureAwait(false);
            return AsyncUnit.Default;
        }

        public Task AsTask() => task ?? Task.CompletedTask;

        public override string ToString() => "(" + Status + ")";

        internal static UniTaskStatus ToStatus(Task t)
        {
            if (t == null) return UniTaskStatus.Succeeded;
            switch (t.Status)
            {
                case TaskStatus.RanToCompletion: return UniTaskStatus.Succeeded;
                case TaskStatus.Faulted: return UniTaskStatus.Faulted;
                case TaskStatus.Canceled: return UniTaskStatus.Canceled;
                default: return UniTaskStatus.Pending;
            }
        }

        public readonly struct Awaiter : ICriticalNotifyCompletion
        {
            readonly Task task;

            public Awaiter(Task task)
            {
                this.task = task;
            }

            public bool IsCompleted => task == null || task.IsCompleted;

            public void GetResult()
            {
                if (task != null) task.GetAwaiter().GetResult();
            }

            public void OnCompleted(Action continuation)
            {
                if (task == null) continuation();
                else AwaiterContinuation.Schedule(task, continuation);
            }

            public void UnsafeOnCompleted(Action continuation)
            {
                if (task == null) continuation();
                else AwaiterContinuation.Schedule(task, continuation);
            }
        }
    }
}

// Stand-in for UniTask's Cysharp.Threading.Tasks.UniTask (combinator part): WhenAll, WhenAny, WhenEach.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Cysharp.Threading.Tasks.Linq;

namespace Cysharp.Threading.Tasks
{
    public readonly partial struct UniTask
    {
        public static UniTask WhenAll(params UniTask[] tasks) => new UniTask(Task.WhenAll(tasks.Select(t => t.AsTask())));

        public static UniTask WhenAll(IEnumerable<UniTask> tasks) => new UniTask(Task.WhenAll(tasks.Select(t => t.AsTask()).ToArray()));

        public static UniTask<T[]> WhenAll<T>(params UniTask<T>[] tasks) => new UniTask<T[]>(Task.WhenAll(tasks.Select(t => t.AsTask())));

        public static UniTask<T[]> WhenAll<T>(IEnumerable<UniTask<T>> tasks) => new UniTask<T[]>(Task.WhenAll(tasks.Select(t => t.AsTask()).ToArray()));

        public static UniTask<(T1, T2)> WhenAll<T1, T2>(UniTask<T1> task1, UniTask<T2> task2)
            => new UniTask<(T1, T2)>(WhenAllCore(task1.AsTask(), task2.AsTask()));

        static async Task<(T1, T2)> WhenAllCore<T1, T2>(Task<T1> t1, Task<T2> t2)
        {
            await Task.WhenAll(t1, t2).ConfigureAwait(false);
            return (t1.Result, t2.Result);
        }

        public static UniTask<(T1, T2, T3)> WhenAll<T1, T2, T3>(UniTask<T1> task1, UniTask<T2> task2, UniTask<T3> task3)
            => new UniTask<(T1, T2, T3)>(WhenAllCore(task1.AsTask(), task2.AsTask(), task3.AsTask()));

        static async Task<(T1, T2, T3)> WhenAllCore<T1, T2, T3>(Task<T1> t1, Task<T2> t2, Task<T3> t3)
        {
            await Task.WhenAll(t1, t2, t3).ConfigureAwait(false);
            return (t1.Result, t2.Result, t3.Result);
        }

        /// <summary>Completes with the index of the first task that completes.</summary>
        public static UniTask<int> WhenAny(params UniTask[] tasks)
            => new UniTask<int>(WhenAnyIndex(tasks.Select(t => t.AsTask()).ToArray()));

        public static UniTask<int> WhenAny(IEnumerable<UniTask> tasks)
            => new UniTask<int>(WhenAnyIndex(tasks.Select(t => t.AsTask()).ToArray()));

        public static UniTask<(int winArgumentIndex, T result)> WhenAny<T>(params UniTask<T>[] tasks)
            => new UniTask<(int, T)>(WhenAnyResult(tasks.Select(t => t.AsTask()).ToArray()));

        public static UniTask<(int winArgumentIndex, T result)> WhenAny<T>(IEnumerable<UniTask<T>> tasks)
            => new UniTask<(int, T)>(WhenAnyResult(tasks.Select(t => t.AsTask()).ToArray()));

        public static UniTask<(bool hasResultLeft, T result)> WhenAny<T>(UniTask<T> leftTask, UniTask rightTask)
            => new UniTask<(bool, T)>(WhenAnyLeft(leftTask.AsTask(), rightTask.AsTask()));

        public static UniTask<(int winArgumentIndex, T1 result1, T2 result2)> WhenAny<T1, T2>(UniTask<T1> task1, UniTask<T2> task2)
            => new UniTask<(int, T1, T2)>(WhenAnyCore(task1.AsTask(), task2.AsTask()));

        static async Task<int> WhenAnyIndex(Task[] tasks)
        {
            var winner = await Task.WhenAny(tasks).ConfigureAwait(false);
            await winner.ConfigureAwait(false);
            return Array.IndexOf(tasks, winner);
        }

        static async Task<(int, T)> WhenAnyResult<T>(Task<T>[] tasks)
        {
            var winner = await Task.WhenAny(tasks).ConfigureAwait(false);
            return (Array.IndexOf(tasks, winner), await winner.ConfigureAwait(false));
        }

        static async Task<(bool, T)> WhenAnyLeft<T>(Task<T> left, Task right)
        {
            var winner = await Task.WhenAny(left, right).ConfigureAwait(false);
            if (winner == left) return (true, await left.ConfigureAwait(false));
            await right.ConfigureAwait(false);
            return (false, default);
        }

        static async Task<(int, T1, T2)> WhenAnyCore<T1, T2>(Task<T1> t1, Task<T2> t2)
        {
            var winner = await Task.WhenAny(t1, t2).ConfigureAwait(false);
            if (winner == t1) return (0, await t1.ConfigureAwait(false), default);
            return (1, default, await t2.ConfigureAwait(false));
        }

        /// <summary>Yields each task's outcome in the order they complete.</summary>
        public static IUniTaskAsyncEnumerable<WhenEachResult<T>> WhenEach<T>(IEnumerable<UniTask<T>> tasks)
            => WhenEach(tasks.ToArray());

        public static IUniTaskAsyncEnumerable<WhenEachResult<T>> WhenEach<T>(params UniTask<T>[] tasks)
        {
            var all = tasks.Select(t => t.AsTask()).ToArray();
            return UniTaskAsyncEnumerable.Create<WhenEachResult<T>>(async (writer, token) =>
            {
                var pending = new List<Task<T>>(all);
                while (pending.Count > 0)
                {
                    var done = await Task.WhenAny(pending).ConfigureAwait(false);
                    pending.Remove(done);
                    var item = done.Status == TaskStatus.RanToCompletion
                        ? new WhenEachResult<T>(done.Result)
                        : new WhenEachResult<T>(done.Exception?.InnerException ?? new OperationCanceledException());
                    await writer.YieldAsync(item);
                }
            });
        }
    }
}

// Stand-in for UniTask's Cysharp.Threading.Tasks.UniTaskExtensions: Forget, conversions to and from Task, cancellation and timeouts.
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Cysharp.Threading.Tasks
{
    public static class UniTaskExtensions
    {
        /// <summary>
        /// useCurrentSynchronizationContext is ignored here, and the task is only wrapped. In
        /// UniTask, true makes the continuation run on the synchronization context that is current
        /// at the call.
        /// </summary>
        public static UniTask AsUniTask(this Task task, bool useCurrentSynchronizationContext = true) => new UniTask(task);

        public static UniTask<T> AsUniTask<T>(this Task<T> task, bool useCurrentSynchronizationContext = true) => new UniTask<T>(task);

        public static UniTask AsUniTask<T>(this UniTask<T> task) => task;

        public static UniTask AsUniTask(this ValueTask task) => new UniTask(task.AsTask());

        public static UniTask<T> AsUniTask<T>(this ValueTask<T> task) => new UniTask<T>(task.AsTask());

        public static Task AsTask(this UniTask task) => task.AsTask();

        public static Task<T> AsTask<T>(this UniTask<T> task) => task.AsTask();

        public static UniTask<AsyncUnit> AsAsyncUnitUniTask(this UniTask task) => task.AsAsyncUnitUniTask();

        /// <summary>Lets the task run on; a fault is reported to UniTaskScheduler.</summary>
        public static void Forget(this UniTask task)
        {
            var t = task.task;
            if (t == null) return;
            if (t.IsCompleted)
            {
                if (t.IsFaulted) UniTaskScheduler.PublishUnobservedTaskException(t.Exception?.InnerException);
                return;
            }
            t.ContinueWith(x => UniTaskScheduler.PublishUnobservedTaskException(x.Exception?.InnerException),
                CancellationToken.None, TaskContinuationOptions.OnlyOnFaulted | TaskContinuationOptions.ExecuteSynchronously, TaskScheduler.Default);
        }

        public static void Forget(this UniTask task, Action<Exception> exceptionHandler, bool handleExceptionOnMainThread = true)
        {
            var t = task.task;
            if (t == null) return;
            t.ContinueWith(x =>
                {
                    var ex = x.Exception?.InnerException;
                    if (exceptionHandler == null)
                    {
                        UniTaskScheduler.PublishUnobservedTaskException(ex);
                    }
                    else if (handleExceptionOnMainThread && !PlayerLoopHelper.IsMainThread)
                    {
                        PlayerLoopHelper.AddContinuation(PlayerLoopTiming.Update, () => exceptionHandler(ex));
                    }
                    else
                    {
                        exceptionHandler(ex);
                    }
                },
                CancellationToken.None, TaskContinuationOptions.OnlyOnFaulted | TaskContinuationOptions.ExecuteSynchronously, TaskScheduler.Default);
        }

        public static void Forget<T>(this UniTask<T> task) => ((UniTask)task).Forget();

        public static void Forget(this Task task) => new UniTask(task).Forget();

        /// <summary>Ends the wait with OperationCanceledException when the token fires (the task itself runs on).</summary>
        public static UniTask AttachExternalCancellation(this UniTask task, CancellationToken cancellationToken)
        {
            if (!cancellationToken.CanBeCanceled || task.task == null) return task;
            return new UniTask(task.task.WaitAsync(cancellationToken));
        }

        public static UniTask<T> AttachExternalCancellation<T>(this UniTask<T> task, CancellationToken cancellationToken)
        {
            if (!cancellationToken.CanBeCanceled) return task;
            return new UniTask<T>(task.AsTask().WaitAsync(cancellationToken));
        }

        /// <summary>Throws TimeoutException when the task does not finish in time.</summary>
        public static async UniTask Timeout(this UniTask task, TimeSpan timeout, DelayType delayType = DelayType.DeltaTime,
            PlayerLoopTiming timeoutCheckTiming = PlayerLoopTiming.Update, CancellationTokenSource taskCancellationTokenSource = null)
        {
            if (!await FinishesInTime(task.AsTask(), timeout, delayType, timeoutCheckTiming))
            {
                taskCancellationTokenSource?.Cancel();
                throw new TimeoutException("Exceed Timeout:" + timeout);
            }
            await task;
        }

        public static async UniTask<T> Timeout<T>(this UniTask<T> task, TimeSpan timeout, DelayType delayType = DelayType.DeltaTime,
            PlayerLoopTiming timeoutCheckTiming = PlayerLoopTiming.Update, CancellationTokenSource taskCancellationTokenSource = null)
        {
            var t = task.AsTask();
            if (!await FinishesInTime(t, timeout, delayType, timeoutCheckTiming))
            {
                taskCancellationTokenSource?.Cancel();
                throw new TimeoutException("Exceed Timeout:" + timeout);
            }
            return await t;
        }

        /// <summary>True when the wait timed out (the task's cancel source, if given, is then canceled).</summary>
        public static async UniTask<bool> TimeoutWithoutException(this UniTask task, TimeSpan timeout, DelayType delayType = DelayType.DeltaTime,
            PlayerLoopTiming timeoutCheckTiming = PlayerLoopTiming.Update, CancellationTokenSource taskCancellationTokenSource = null)
        {
            var t = task.AsTask();
            if (!await FinishesInTime(t, timeout, delayType, timeoutCheckTiming))
            {
                taskCancellationTokenSource?.Cancel();
                Observe(t);
                return true;
            }
            try
            {
                await t;
            }
            catch (OperationCanceledException)
            {
                return true;
            }
            return false;
        }

        public static async UniTask<(bool IsTimeout, T Result)> TimeoutWithoutException<T>(this UniTask<T> task, TimeSpan timeout,
            DelayType delayType = DelayType.DeltaTime, PlayerLoopTiming timeoutCheckTiming = PlayerLoopTiming.Update,
            CancellationTokenSource taskCancellationTokenSource = null)
        {
            var t = task.AsTask();
            if (!await FinishesInTime(t, timeout, delayType, timeoutCheckTiming))
            {
                taskCancellationTokenSource?.Cancel();
                Observe(t);
                return (true, default);
            }
            try
            {
                return (false, await t);
            }
            catch (OperationCanceledException)
            {
                return (true, default);
            }
        }

        static async UniTask<bool> FinishesInTime(Task task, TimeSpan timeout, DelayType delayType, PlayerLoopTiming timing)
        {
            if (task.IsCompleted) return true;
            using var cts = new CancellationTokenSource();
            var delay = UniTask.Delay(timeout, delayType, timing, cts.Token).AsTask();
            var winner = await Task.WhenAny(task, delay);
            cts.Cancel();
            return winner == task;
        }

        static void Observe(Task t) => t.ContinueWith(x => _ = x.Exception, TaskContinuationOptions.OnlyOnFaulted);

        public static async UniTask ContinueWith(this UniTask task, Action continuationFunction)
        {
            await task;
            continuationFunction();
        }

        public static async UniTask ContinueWith(this UniTask task, Func<UniTask> continuationFunction)
        {
            await task;
            await continuationFunction();
        }

        public static async UniTask<T> ContinueWith<T>(this UniTask task, Func<T> continuationFunction)
        {
            await task;
            return continuationFunction();
        }

        public static async UniTask ContinueWith<T>(this UniTask<T> task, Action<T> continuationFunction)
            => continuationFunction(await task);

        public static async UniTask ContinueWith<T>(this UniTask<T> task, Func<T, UniTask> continuationFunction)
            => await continuationFunction(await task);

        public static async UniTask<TR> ContinueWith<T, TR>(this UniTask<T> task, Func<T, TR> continuationFunction)
            => continuationFunction(await task);

        public static async UniTask<TR> ContinueWith<T, TR>(this UniTask<T> task, Func<T, UniTask<TR>> continuationFunction)
            => await continuationFunction(await task);

        public static async UniTask<T> Unwrap<T>(this UniTask<UniTask<T>> task) => await await task;

        public static async UniTask Unwrap(this UniTask<UniTask> task) => await await task;
    }
}

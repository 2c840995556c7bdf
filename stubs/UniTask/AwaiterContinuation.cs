// Stand-in for UniTask's continuation rule (part of Cysharp.Threading.Tasks' awaiters): an await that starts on the
// engine's main thread continues on the main thread. Completed there, it continues at once (as UniTask does); completed
// on another thread, it is posted back to the main thread's context and runs in the frame loop.
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Cysharp.Threading.Tasks
{
    internal static class AwaiterContinuation
    {
        public static void Schedule(Task task, Action continuation)
        {
            var context = SynchronizationContext.Current;
            if (context == null || context.GetType() == typeof(SynchronizationContext))
            {
                task.ConfigureAwait(false).GetAwaiter().UnsafeOnCompleted(continuation);
                return;
            }

            task.ContinueWith(_ =>
            {
                if (SynchronizationContext.Current == context)
                    continuation();
                else
                    context.Post(state => ((Action)state)(), continuation);
            }, CancellationToken.None, TaskContinuationOptions.ExecuteSynchronously, TaskScheduler.Default);
        }
    }
}

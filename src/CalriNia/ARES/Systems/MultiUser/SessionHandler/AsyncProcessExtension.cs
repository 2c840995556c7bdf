/*
 * Extension that lets callers await a process exit. A process that has already exited yields a
 * completed task; otherwise the Exited event or the cancellation token completes a
 * TaskCompletionSource.
 */
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;

namespace CalriNia.ARES.Systems.MultiUser.SessionHandler
{
    public static class AsyncProcessExtension
    {
        public static Task WaitForExitAsync(this Process process,
                                            CancellationToken cancellationToken = default)
        {
            if (process.HasExited)
            {
                return Task.CompletedTask;
            }

            var tcs = new TaskCompletionSource<object>();
            process.EnableRaisingEvents = true;
            process.Exited += (sender, args) => tcs.TrySetResult(null);
            if (cancellationToken != default)
                cancellationToken.Register(() => tcs.TrySetCanceled());

            // Checked again so that an exit between the first check and attaching the handler
            // still returns a completed task.
            return process.HasExited ? Task.CompletedTask : tcs.Task;
        }
    }
}

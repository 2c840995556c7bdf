// Stand-in for UniTask's Cysharp.Threading.Tasks.UniTaskScheduler: where exceptions of fire-and-forget tasks are reported.
using System;

namespace Cysharp.Threading.Tasks
{
    public static class UniTaskScheduler
    {
        public static event Action<Exception> UnobservedTaskException;

        public static bool PropagateOperationCanceledException = false;

        public static void PublishUnobservedTaskException(Exception ex)
        {
            if (ex == null) return;
            if (!PropagateOperationCanceledException && ex is OperationCanceledException) return;
            var handler = UnobservedTaskException;
            if (handler != null)
            {
                handler(ex);
            }
            else
            {
                // Without a handler this writes to standard error, whereas UniTask logs through
                // Unity's Debug log.
                Console.Error.WriteLine("UnobservedTaskException: " + ex);
            }
        }
    }
}

/*
 * Runs actions on Unity's main thread from any thread. There are two forms: one fires and forgets,
 * and one can be awaited and afterwards returns to the caller's synchronization context. Both skip
 * the action when the application is not playing.
 */
using System;
using System.Threading;
using _Absorber.Core.Extensions.Logging;
using Cysharp.Threading.Tasks;
using Microsoft.Extensions.Logging;
using UnityEngine;
using ILogger = Microsoft.Extensions.Logging.ILogger;

namespace _Absorber.Core.Utility.Extensions
{
    [AbsLog]
    public static class AsyncUtils
    {
        private static Lazy<ILogger> _loggerLazy = new(() => ZLog.GetLogger("AsyncUtils"));
        private static ILogger Logger => _loggerLazy.Value;

        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void OnRuntimeInitializeOnLoadMethod()
        {
            if (_loggerLazy.IsValueCreated)
            {
                _loggerLazy = new Lazy<ILogger>(() => ZLog.GetLogger("AsyncUtils"));
            }
        }
    
        public static void RunOnMainThread(Action action)
        {
            // Forget discards the task, so the caller does not wait, and exceptions from the
            // action do not reach it.
            RunOnMainThreadAsync(action).Forget();
        }

        private static async UniTaskVoid RunOnMainThreadAsync(Action action)
        {
            await UniTask.SwitchToMainThread();
            if (!Application.isPlaying)
            {
                return;
            }

            action(); //Async unity event invokes will fail if this is unity object
        }

        /// <summary>
        /// Runs an action on the mainthread and synchronizes the current Unitask SynchronizationContext.
        /// </summary>
        public static async UniTask RunAndWaitOnMainThread(Action action)
        {
            // This captures the caller's current context before switching. The finally block then
            // restores it even if the action throws.
            var originalContext = UniTask.ReturnToCurrentSynchronizationContext();
            try
            {
                await UniTask.SwitchToMainThread();
                if (Application.isPlaying)
                {
                    action();
                }
            }
            finally
            {
                // Awaiting the dispose switches back to the captured context, so the code after
                // the caller's await resumes where it started.
                await originalContext.DisposeAsync();
            }
        }
    }
}

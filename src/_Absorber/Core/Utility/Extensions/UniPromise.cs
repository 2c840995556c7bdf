/*
 * Caches one run of an async factory, so every Resolve call shares the same task until Reset.
 * After Reset, the next Resolve starts the factory again.
 */
using Cysharp.Threading.Tasks;
using System;

namespace _Absorber.Core.Utility.Extensions
{
    public class UniPromise<T>
    {
        private UniTask<T>? PromiseAction { get; set; }
        private readonly Func<UniTask<T>> _actionFactory;

        public UniPromise(Func<UniTask<T>> actionFactory)
        {
            _actionFactory = actionFactory;
        }

        public UniTask<T> Resolve()
        {
            // Preserve lets the cached UniTask be awaited more than once, which a plain UniTask
            // does not allow.
            return PromiseAction ??= _actionFactory().Preserve();
        }

        public void Reset()
        {
            PromiseAction = null;
        }

        public UniTaskStatus GetStatus()
        {
            var action = PromiseAction;
            // Before the first Resolve, or after Reset, the status reports Pending.
            return action == null ? UniTaskStatus.Pending : action.Value.Status;
        }
    }

    public static class UniPromiseExtensions
    {
        public static UniPromise<T> ToUniPromise<T>(this Func<UniTask<T>> task)
        {
            return new UniPromise<T>(task);
        }
    }
}

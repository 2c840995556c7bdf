// Stand-in for UniTask's Cysharp.Threading.Tasks.UniTask (factory part): ready-made tasks, Void, Create, RunOnThreadPool.
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Cysharp.Threading.Tasks
{
    public readonly partial struct UniTask
    {
        public static readonly UniTask CompletedTask = new UniTask(null);

        public static UniTask FromException(Exception ex) => new UniTask(Task.FromException(ex));

        public static UniTask<T> FromException<T>(Exception ex) => new UniTask<T>(Task.FromException<T>(ex));

        public static UniTask<T> FromResult<T>(T value) => new UniTask<T>(value);

        public static UniTask FromCanceled(CancellationToken cancellationToken = default)
            => new UniTask(Task.FromCanceled(cancellationToken.IsCancellationRequested ? cancellationToken : new CancellationToken(true)));

        public static UniTask<T> FromCanceled<T>(CancellationToken cancellationToken = default)
            => new UniTask<T>(Task.FromCanceled<T>(cancellationToken.IsCancellationRequested ? cancellationToken : new CancellationToken(true)));

        public static UniTask Create(Func<UniTask> factory) => factory();

        public static UniTask<T> Create<T>(Func<UniTask<T>> factory) => factory();

        public static UniTask Never(CancellationToken cancellationToken)
            => new UniTask(Task.Delay(Timeout.Infinite, cancellationToken));

        /// <summary>Runs an async UniTaskVoid body at once (fire and forget).</summary>
        public static void Void(Func<UniTaskVoid> asyncAction) => asyncAction().Forget();

        public static void Void(Func<CancellationToken, UniTaskVoid> asyncAction, CancellationToken cancellationToken)
            => asyncAction(cancellationToken).Forget();

        public static void Void<T>(Func<T, UniTaskVoid> asyncAction, T state) => asyncAction(state).Forget();

        public static Action Action(Func<UniTaskVoid> asyncAction) => () => asyncAction().Forget();

        /// <summary>
        /// configureAwait is ignored here, and the cancellation token only stops the work from
        /// starting. In UniTask, true brings the continuation back to the main thread after the
        /// work, and the token is checked again once the work ends.
        /// </summary>
        public static UniTask RunOnThreadPool(Action action, bool configureAwait = true, CancellationToken cancellationToken = default)
            => new UniTask(Task.Run(action, cancellationToken));

        public static UniTask RunOnThreadPool(Func<UniTask> action, bool configureAwait = true, CancellationToken cancellationToken = default)
            => new UniTask(Task.Run(async () => await action(), cancellationToken));

        public static UniTask<T> RunOnThreadPool<T>(Func<T> func, bool configureAwait = true, CancellationToken cancellationToken = default)
            => new UniTask<T>(Task.Run(func, cancellationToken));

        public static UniTask<T> RunOnThreadPool<T>(Func<UniTask<T>> func, bool configureAwait = true, CancellationToken cancellationToken = default)
            => new UniTask<T>(Task.Run(async () => await func(), cancellationToken));
    }
}

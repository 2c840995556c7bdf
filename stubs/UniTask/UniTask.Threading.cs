// Stand-in for UniTask's Cysharp.Threading.Tasks.UniTask (threading part): switches between the engine's main thread and the thread pool.
using System;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;

namespace Cysharp.Threading.Tasks
{
    public readonly partial struct UniTask
    {
        /// <summary>Continues on the engine's main thread (at once if already there, else at the timing of the next loop).</summary>
        public static SwitchToMainThreadAwaitable SwitchToMainThread(CancellationToken cancellationToken = default)
            => new SwitchToMainThreadAwaitable(PlayerLoopTiming.Update, cancellationToken);

        public static SwitchToMainThreadAwaitable SwitchToMainThread(PlayerLoopTiming timing, CancellationToken cancellationToken = default)
            => new SwitchToMainThreadAwaitable(timing, cancellationToken);

        /// <summary>Use with `await using`: switches back to the main thread when disposed.</summary>
        public static ReturnToMainThread ReturnToMainThread(CancellationToken cancellationToken = default)
            => new ReturnToMainThread(PlayerLoopTiming.Update, cancellationToken);

        public static ReturnToMainThread ReturnToMainThread(PlayerLoopTiming timing, CancellationToken cancellationToken = default)
            => new ReturnToMainThread(timing, cancellationToken);

        public static SwitchToThreadPoolAwaitable SwitchToThreadPool() => new SwitchToThreadPoolAwaitable();

        public static SwitchToTaskPoolAwaitable SwitchToTaskPool() => new SwitchToTaskPoolAwaitable();

        public static SwitchToSynchronizationContextAwaitable SwitchToSynchronizationContext(SynchronizationContext synchronizationContext,
            CancellationToken cancellationToken = default)
            => new SwitchToSynchronizationContextAwaitable(synchronizationContext, cancellationToken);

        /// <summary>Use with `await using`: returns to the synchronization context current at the call when disposed.</summary>
        public static ReturnToSynchronizationContext ReturnToCurrentSynchronizationContext(bool dontPostWhenSameContext = true,
            CancellationToken cancellationToken = default)
            => new ReturnToSynchronizationContext(SynchronizationContext.Current, dontPostWhenSameContext, cancellationToken);

        public static ReturnToSynchronizationContext ReturnToSynchronizationContext(SynchronizationContext synchronizationContext,
            CancellationToken cancellationToken = default)
            => new ReturnToSynchronizationContext(synchronizationContext, false, cancellationToken);
    }

    public readonly struct SwitchToMainThreadAwaitable
    {
        readonly PlayerLoopTiming timing;
        readonly CancellationToken cancellationToken;

        public SwitchToMainThreadAwaitable(PlayerLoopTiming timing, CancellationToken cancellationToken)
        {
            this.timing = timing;
            this.cancellationToken = cancellationToken;
        }

        public Awaiter GetAwaiter() => new Awaiter(timing, cancellationToken);

        public readonly struct Awaiter : ICriticalNotifyCompletion
        {
            readonly PlayerLoopTiming timing;
            readonly CancellationToken cancellationToken;

            public Awaiter(PlayerLoopTiming timing, CancellationToken cancellationToken)
            {
                this.timing = timing;
                this.cancellationToken = cancellationToken;
            }

            public bool IsCompleted => PlayerLoopHelper.IsMainThread;

            public void GetResult() => cancellationToken.ThrowIfCancellationRequested();

            public void OnCompleted(Action continuation) => PlayerLoopHelper.AddContinuation(timing, continuation);

            public void UnsafeOnCompleted(Action continuation) => PlayerLoopHelper.AddContinuation(timing, continuation);
        }
    }

    public readonly struct ReturnToMainThread
    {
        readonly PlayerLoopTiming timing;
        readonly CancellationToken cancellationToken;

        public ReturnToMainThread(PlayerLoopTiming timing, CancellationToken cancellationToken)
        {
            this.timing = timing;
            this.cancellationToken = cancellationToken;
        }

        public SwitchToMainThreadAwaitable DisposeAsync() => new SwitchToMainThreadAwaitable(timing, cancellationToken);
    }

    public readonly struct SwitchToThreadPoolAwaitable
    {
        public Awaiter GetAwaiter() => new Awaiter();

        public readonly struct Awaiter : ICriticalNotifyCompletion
        {
            public bool IsCompleted => false;

            public void GetResult()
            {
            }

            public void OnCompleted(Action continuation) => ThreadPool.QueueUserWorkItem(_ => continuation());

            public void UnsafeOnCompleted(Action continuation) => ThreadPool.UnsafeQueueUserWorkItem(_ => continuation(), null);
        }
    }

    public readonly struct SwitchToTaskPoolAwaitable
    {
        public Awaiter GetAwaiter() => new Awaiter();

        public readonly struct Awaiter : ICriticalNotifyCompletion
        {
            public bool IsCompleted => false;

            public void GetResult()
            {
            }

            public void OnCompleted(Action continuation)
                => Task.Factory.StartNew(continuation, CancellationToken.None, TaskCreationOptions.DenyChildAttach, TaskScheduler.Default);

            public void UnsafeOnCompleted(Action continuation) => OnCompleted(continuation);
        }
    }

    public readonly struct SwitchToSynchronizationContextAwaitable
    {
        readonly SynchronizationContext context;
        readonly CancellationToken cancellationToken;

        public SwitchToSynchronizationContextAwaitable(SynchronizationContext context, CancellationToken cancellationToken)
        {
            this.context = context;
            this.cancellationToken = cancellationToken;
        }

        public Awaiter GetAwaiter() => new Awaiter(context, cancellationToken);

        public readonly struct Awaiter : ICriticalNotifyCompletion
        {
            readonly SynchronizationContext context;
            readonly CancellationToken cancellationToken;

            public Awaiter(SynchronizationContext context, CancellationToken cancellationToken)
            {
                this.context = context;
                this.cancellationToken = cancellationToken;
            }

            public bool IsCompleted => false;

            public void GetResult() => cancellationToken.ThrowIfCancellationRequested();

            public void OnCompleted(Action continuation)
            {
                // A null context falls back to the thread pool here. UniTask's
                // SwitchToSynchronizationContext rejects a null context with
                // ArgumentNullException.
                if (context == null) ThreadPool.QueueUserWorkItem(_ => continuation());
                else context.Post(_ => continuation(), null);
            }

            public void UnsafeOnCompleted(Action continuation) => OnCompleted(continuation);
        }
    }

    public readonly struct ReturnToSynchronizationContext
    {
        readonly SynchronizationContext context;
        readonly bool dontPostWhenSameContext;
        readonly CancellationToken cancellationToken;

        public ReturnToSynchronizationContext(SynchronizationContext context, bool dontPostWhenSameContext, CancellationToken cancellationToken)
        {
            this.context = context;
            this.dontPostWhenSameContext = dontPostWhenSameContext;
            this.cancellationToken = cancellationToken;
        }

        public Awaiter DisposeAsync() => new Awaiter(context, dontPostWhenSameContext, cancellationToken);

        public readonly struct Awaiter : ICriticalNotifyCompletion
        {
            readonly SynchronizationContext context;
            readonly bool dontPostWhenSameContext;
            readonly CancellationToken cancellationToken;

            public Awaiter(SynchronizationContext context, bool dontPostWhenSameContext, CancellationToken cancellationToken)
            {
                this.context = context;
                this.dontPostWhenSameContext = dontPostWhenSameContext;
                this.cancellationToken = cancellationToken;
            }

            public Awaiter GetAwaiter() => this;

            // With no context captured (a plain thread), the main thread stands for it, as in the engine.
            public bool IsCompleted
            {
                get
                {
                    if (!dontPostWhenSameContext) return false;
                    if (context == null) return PlayerLoopHelper.IsMainThread;
                    return SynchronizationContext.Current == context;
                }
            }

            public void GetResult() => cancellationToken.ThrowIfCancellationRequested();

            public void OnCompleted(Action continuation)
            {
                if (context == null) PlayerLoopHelper.AddContinuation(PlayerLoopTiming.Update, continuation);
                else context.Post(_ => continuation(), null);
            }

            public void UnsafeOnCompleted(Action continuation) => OnCompleted(continuation);
        }
    }
}

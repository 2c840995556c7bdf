// Stand-in for UniTask's Cysharp.Threading.Tasks.AsyncReactiveProperty<T>: a value whose changes can be awaited or enumerated.
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Cysharp.Threading.Tasks
{
    public interface IReadOnlyAsyncReactiveProperty<T> : IUniTaskAsyncEnumerable<T>
    {
        T Value { get; }
        IUniTaskAsyncEnumerable<T> WithoutCurrent();
        UniTask<T> WaitAsync(CancellationToken cancellationToken = default);
    }

    public interface IAsyncReactiveProperty<T> : IReadOnlyAsyncReactiveProperty<T>
    {
        new T Value { get; set; }
    }

    public class AsyncReactiveProperty<T> : IAsyncReactiveProperty<T>, IDisposable
    {
        readonly object gate = new object();
        T latestValue;
        TaskCompletionSource<T> next = new TaskCompletionSource<T>();
        bool disposed;

        public AsyncReactiveProperty(T value)
        {
            latestValue = value;
        }

        public T Value
        {
            get => latestValue;
            set
            {
                TaskCompletionSource<T> fire;
                lock (gate)
                {
                    latestValue = value;
                    fire = next;
                    next = new TaskCompletionSource<T>();
                }
                fire.TrySetResult(value);
            }
        }

        /// <summary>The next value set, awaited.</summary>
        public UniTask<T> WaitAsync(CancellationToken cancellationToken = default)
        {
            Task<T> task;
            lock (gate) task = next.Task;
            if (!cancellationToken.CanBeCanceled) return new UniTask<T>(task);
            return new UniTask<T>(task.WaitAsync(cancellationToken));
        }

        public IUniTaskAsyncEnumerable<T> WithoutCurrent() => new Enumerable(this, false);

        public IUniTaskAsyncEnumerator<T> GetAsyncEnumerator(CancellationToken cancellationToken = default)
            => new Enumerator(this, true, cancellationToken);

        public void Dispose()
        {
            TaskCompletionSource<T> fire;
            lock (gate)
            {
                if (disposed) return;
                disposed = true;
                fire = next;
            }
            fire.TrySetCanceled();
        }

        public override string ToString() => latestValue == null ? "(null)" : latestValue.ToString();

        sealed class Enumerable : IUniTaskAsyncEnumerable<T>
        {
            readonly AsyncReactiveProperty<T> parent;
            readonly bool withCurrent;

            public Enumerable(AsyncReactiveProperty<T> parent, bool withCurrent)
            {
                this.parent = parent;
                this.withCurrent = withCurrent;
            }

            public IUniTaskAsyncEnumerator<T> GetAsyncEnumerator(CancellationToken cancellationToken = default)
                => new Enumerator(parent, withCurrent, cancellationToken);
        }

        sealed class Enumerator : IUniTaskAsyncEnumerator<T>
        {
            readonly AsyncReactiveProperty<T> parent;
            readonly CancellationToken cancellationToken;
            bool first;

            public Enumerator(AsyncReactiveProperty<T> parent, bool withCurrent, CancellationToken cancellationToken)
            {
                this.parent = parent;
                this.cancellationToken = cancellationToken;
                first = withCurrent;
            }

            public T Current { get; private set; }

            public UniTask<bool> MoveNextAsync()
            {
                if (first)
                {
                    first = false;
                    Current = parent.latestValue;
                    return new UniTask<bool>(true);
                }
                return new UniTask<bool>(WaitNext());
            }

            async Task<bool> WaitNext()
            {
                Task<T> task;
                lock (parent.gate)
                {
                    if (parent.disposed) return false;
                    task = parent.next.Task;
                }
                try
                {
                    Current = cancellationToken.CanBeCanceled
                        ? await task.WaitAsync(cancellationToken).ConfigureAwait(false)
                        : await task.ConfigureAwait(false);
                    return true;
                }
                catch (OperationCanceledException) when (!cancellationToken.IsCancellationRequested)
                {
                    return false;
                }
            }

            public UniTask DisposeAsync() => UniTask.CompletedTask;
        }
    }
}

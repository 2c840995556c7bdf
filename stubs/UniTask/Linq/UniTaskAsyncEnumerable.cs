// Stand-in for UniTask's Cysharp.Threading.Tasks.Linq.UniTaskAsyncEnumerable: Create/Empty and the async LINQ operators the project calls.
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Cysharp.Threading.Tasks.Linq
{
    public static class UniTaskAsyncEnumerable
    {
        /// <summary>A sequence written by an async producer; the producer starts at the first MoveNextAsync and waits in YieldAsync until the consumer asks for the next item.</summary>
        public static IUniTaskAsyncEnumerable<T> Create<T>(Func<IAsyncWriter<T>, CancellationToken, UniTask> create)
            => new CreateEnumerable<T>(create);

        public static IUniTaskAsyncEnumerable<T> Empty<T>() => new EnumerableAdapter<T>(Array.Empty<T>());

        public static IUniTaskAsyncEnumerable<T> Return<T>(T value) => new EnumerableAdapter<T>(new[] { value });

        public static IUniTaskAsyncEnumerable<T> ToUniTaskAsyncEnumerable<T>(this IEnumerable<T> source) => new EnumerableAdapter<T>(source);

        public static IUniTaskAsyncEnumerable<T> WithCancellation<T>(this IUniTaskAsyncEnumerable<T> source, CancellationToken cancellationToken)
            => new WithCancellationEnumerable<T>(source, cancellationToken);

        /// <summary>
        /// This stub has no argument checks. UniTask throws ArgumentNullException for a null source
        /// or action.
        /// </summary>
        public static async UniTask ForEachAsync<T>(this IUniTaskAsyncEnumerable<T> source, Action<T> action, CancellationToken cancellationToken = default)
        {
            var e = source.GetAsyncEnumerator(cancellationToken);
            try
            {
                while (await e.MoveNextAsync())
                {
                    cancellationToken.ThrowIfCancellationRequested();
                    action(e.Current);
                }
            }
            finally
            {
                await e.DisposeAsync();
            }
        }

        public static async UniTask ForEachAwaitAsync<T>(this IUniTaskAsyncEnumerable<T> source, Func<T, UniTask> action, CancellationToken cancellationToken = default)
        {
            var e = source.GetAsyncEnumerator(cancellationToken);
            try
            {
                while (await e.MoveNextAsync())
                {
                    cancellationToken.ThrowIfCancellationRequested();
                    await action(e.Current);
                }
            }
            finally
            {
                await e.DisposeAsync();
            }
        }

        public static async UniTask<int> CountAsync<T>(this IUniTaskAsyncEnumerable<T> source, CancellationToken cancellationToken = default)
        {
            var count = 0;
            await source.ForEachAsync(_ => count++, cancellationToken);
            return count;
        }

        public static async UniTask<List<T>> ToListAsync<T>(this IUniTaskAsyncEnumerable<T> source, CancellationToken cancellationToken = default)
        {
            var list = new List<T>();
            await source.ForEachAsync(list.Add, cancellationToken);
            return list;
        }

        public static async UniTask<T[]> ToArrayAsync<T>(this IUniTaskAsyncEnumerable<T> source, CancellationToken cancellationToken = default)
            => (await source.ToListAsync(cancellationToken)).ToArray();

        /// <summary>Calls the action for each item until the sequence ends or the returned handle is disposed.</summary>
        public static IDisposable Subscribe<T>(this IUniTaskAsyncEnumerable<T> source, Action<T> action)
        {
            var cts = new CancellationTokenSource();
            RunSubscription(source, action, cts.Token).Forget();
            return cts;
        }

        public static void Subscribe<T>(this IUniTaskAsyncEnumerable<T> source, Action<T> action, CancellationToken cancellationToken)
            => RunSubscription(source, action, cancellationToken).Forget();

        static async UniTaskVoid RunSubscription<T>(IUniTaskAsyncEnumerable<T> source, Action<T> action, CancellationToken cancellationToken)
        {
            var e = source.GetAsyncEnumerator(cancellationToken);
            try
            {
                while (await e.MoveNextAsync())
                {
                    if (cancellationToken.IsCancellationRequested) break;
                    try
                    {
                        action(e.Current);
                    }
                    catch (Exception ex)
                    {
                        UniTaskScheduler.PublishUnobservedTaskException(ex);
                    }
                }
            }
            catch (OperationCanceledException)
            {
            }
            finally
            {
                await e.DisposeAsync();
            }
        }

        sealed class EnumerableAdapter<T> : IUniTaskAsyncEnumerable<T>
        {
            readonly IEnumerable<T> source;

            public EnumerableAdapter(IEnumerable<T> source)
            {
                this.source = source;
            }

            public IUniTaskAsyncEnumerator<T> GetAsyncEnumerator(CancellationToken cancellationToken = default)
                => new Enumerator(source.GetEnumerator(), cancellationToken);

            sealed class Enumerator : IUniTaskAsyncEnumerator<T>
            {
                readonly IEnumerator<T> inner;
                readonly CancellationToken cancellationToken;

                public Enumerator(IEnumerator<T> inner, CancellationToken cancellationToken)
                {
                    this.inner = inner;
                    this.cancellationToken = cancellationToken;
                }

                public T Current => inner.Current;

                public UniTask<bool> MoveNextAsync()
                {
                    if (cancellationToken.IsCancellationRequested) return UniTask.FromCanceled<bool>(cancellationToken);
                    return new UniTask<bool>(inner.MoveNext());
                }

                public UniTask DisposeAsync()
                {
                    inner.Dispose();
                    return UniTask.CompletedTask;
                }
            }
        }

        sealed class WithCancellationEnumerable<T> : IUniTaskAsyncEnumerable<T>
        {
            readonly IUniTaskAsyncEnumerable<T> source;
            readonly CancellationToken token;

            public WithCancellationEnumerable(IUniTaskAsyncEnumerable<T> source, CancellationToken token)
            {
                this.source = source;
                this.token = token;
            }

            public IUniTaskAsyncEnumerator<T> GetAsyncEnumerator(CancellationToken cancellationToken = default)
            {
                if (!cancellationToken.CanBeCanceled) return source.GetAsyncEnumerator(token);
                var linked = CancellationTokenSource.CreateLinkedTokenSource(token, cancellationToken);
                return source.GetAsyncEnumerator(linked.Token);
            }
        }

        sealed class CreateEnumerable<T> : IUniTaskAsyncEnumerable<T>
        {
            readonly Func<IAsyncWriter<T>, CancellationToken, UniTask> create;

            public CreateEnumerable(Func<IAsyncWriter<T>, CancellationToken, UniTask> create)
            {
                this.create = create;
            }

            public IUniTaskAsyncEnumerator<T> GetAsyncEnumerator(CancellationToken cancellationToken = default)
                => new Enumerator<T>(create, cancellationToken);
        }

        sealed class Enumerator<T> : IUniTaskAsyncEnumerator<T>, IAsyncWriter<T>
        {
            readonly Func<IAsyncWriter<T>, CancellationToken, UniTask> create;
            readonly CancellationTokenSource cts;
            TaskCompletionSource<bool> itemReady;
            TaskCompletionSource<bool> consumed;
            bool started;
            bool finished;

            public Enumerator(Func<IAsyncWriter<T>, CancellationToken, UniTask> create, CancellationToken cancellationToken)
            {
                this.create = create;
                cts = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);
            }

            public T Current { get; private set; }

            public UniTask<bool> MoveNextAsync()
            {
                if (finished) return new UniTask<bool>(false);
                itemReady = new TaskCompletionSource<bool>();
                var ready = itemReady.Task;
                if (!started)
                {
                    started = true;
                    RunProducer();
                }
                else
                {
                    consumed?.TrySetResult(true);
                }
                return new UniTask<bool>(ready);
            }

            async void RunProducer()
            {
                try
                {
                    await create(this, cts.Token);
                    finished = true;
                    itemReady.TrySetResult(false);
                }
                catch (OperationCanceledException) when (cts.IsCancellationRequested)
                {
                    finished = true;
                    itemReady.TrySetCanceled(cts.Token);
                }
                catch (Exception ex)
                {
                    finished = true;
                    itemReady.TrySetException(ex);
                }
            }

            public UniTask YieldAsync(T value)
            {
                if (cts.IsCancellationRequested) return UniTask.FromCanceled(cts.Token);
                Current = value;
                consumed = new TaskCompletionSource<bool>();
                var wait = consumed.Task;
                itemReady.TrySetResult(true);
                return new UniTask(wait);
            }

            public UniTask DisposeAsync()
            {
                finished = true;
                cts.Cancel();
                consumed?.TrySetCanceled();
                return UniTask.CompletedTask;
            }
        }
    }
}

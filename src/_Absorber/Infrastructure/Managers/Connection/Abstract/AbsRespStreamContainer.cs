/*
 * Queues protobuf messages for one gRPC server stream and writes them in order from a single loop,
 * so callers on any thread can enqueue without their writes overlapping. ProcessQueue takes one
 * message at a time and awaits each write before taking the next. Dispose cancels the token, which
 * wakes a blocked take and ends the loop. Whenever the loop ends through an exception, including
 * that cancellation, the optional error callback runs and the container disposes itself.
 */
using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;
using Google.Protobuf;
using Grpc.Core;
using Microsoft.Extensions.Logging;
using _Absorber.Core.Extensions.Logging;
using ZLogger;

namespace _Absorber.Infrastructure.Managers.Connection.Abstract
{
    [AbsLog]
    public class AbsRespStreamContainer<T> : IDisposable where T : IMessage
    {
        readonly IServerStreamWriter<T> _writer;

        readonly BlockingCollection<T> _messageQueue;

        readonly CancellationTokenSource _cts;

        /// <summary>
        /// Runs whenever the loop ends through a caught exception, so it also fires when a plain
        /// Dispose wakes a waiting loop.
        /// </summary>
        readonly Action _onErrorAction;

        public bool IsCancelled => _cts.Token.IsCancellationRequested;

        bool _isDisposed;

        static Lazy<Microsoft.Extensions.Logging.ILogger> _loggerLazy =
            new Lazy<Microsoft.Extensions.Logging.ILogger>(() => ZLog.GetLogger<AbsRespStreamContainer<T>>());

        static Microsoft.Extensions.Logging.ILogger Logger => _loggerLazy.Value;

        [UnityEngine.RuntimeInitializeOnLoadMethod(UnityEngine.RuntimeInitializeLoadType.SubsystemRegistration)]
        static void OnRuntimeInitializeOnLoadMethod()
        {
            if (_loggerLazy.IsValueCreated)
            {
                _loggerLazy = new Lazy<Microsoft.Extensions.Logging.ILogger>(() => ZLog.GetLogger<AbsRespStreamContainer<T>>());
            }
        }

        public AbsRespStreamContainer(IServerStreamWriter<T> writer, Action onErrorAction = null)
        {
            _messageQueue = new BlockingCollection<T>(new ConcurrentQueue<T>());
            _writer = writer;
            _writer.WriteOptions = WriteOptions.Default;
            _cts = new CancellationTokenSource();
            _onErrorAction = onErrorAction;
        }

        /// <summary>
        /// Once Dispose has run, Add throws because the collection is completed and disposed.
        /// </summary>
        public void EnqueueMessage(T message)
        {
            _messageQueue.Add(message);
        }

        public async Task ProcessQueue()
        {
            try
            {
                while (!_cts.Token.IsCancellationRequested)
                {
                    // Take blocks the calling thread until a message arrives or the token is
                    // cancelled, and in the latter case throws OperationCanceledException.
                    var message = _messageQueue.Take(_cts.Token);
                    // A Dispose landing between Take and here drops the taken message and returns
                    // without calling the error callback.
                    if (_cts.Token.IsCancellationRequested)
                    {
                        return;
                    }
                    await _writer.WriteAsync(message);
                }
            }
            catch (OperationCanceledException)
            {
                _onErrorAction?.Invoke();
                Dispose();
            }
            catch (ObjectDisposedException)
            {
                _onErrorAction?.Invoke();
                Dispose();
            }
            catch (Exception ex)
            {
                Logger.ZLogWarning($"## AbsServer: Error processing RespStream<{typeof(T)}>: {ex}");
                _onErrorAction?.Invoke();
                Dispose();
            }
        }

        public void Dispose()
        {
            // The flag turns repeated calls, such as the one from ProcessQueue's handlers after an
            // outside Dispose, into no-ops.
            if (_isDisposed)
            {
                return;
            }
            _isDisposed = true;
            // Cancelling first wakes a Take blocked in ProcessQueue before the collection is
            // disposed under it.
            _cts.Cancel();
            _messageQueue.CompleteAdding();
            _messageQueue.Dispose();
        }
    }
}

/*
 * Base for server connections that live as Unity ScriptableObjects. It stores connection settings
 * and callbacks, runs the subclass's worker tasks and limits pending requests. Init must come
 * before Start. Start creates a request queue that holds at most one pending request and a fresh
 * cancellation source, then launches MessageInWork and RequestWork. Stop cancels, closes the
 * queue, waits for both workers and disposes the queue and the source, while OnDisable and
 * OnDestroy connect Unity's lifecycle to Stop and Dispose.
 */
using _Absorber.Core.Managers.ServerConnection;
using Absorber.Protocol;
using Google.Protobuf;
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;



namespace _Absorber.Infrastructure.Managers.Connection.ServerConnection
{
    /// <summary>
    /// Base class for concrete server connection types. It handles status management and request queueing.
    ///  </summary>
    [AbsLog]
    public abstract class ServerConnection : ScriptableObject, IServerConnection
    {
        #region Fields
        /// <summary>
        /// Starts true so the first Start call runs. Worker loops and SendMessage read it to tell
        /// whether the connection is running.
        /// </summary>
        protected bool _clientCancelled = true;
        protected Task _messageInTask;
        protected Task _requestTask;

        protected string _host;
        protected string _msgInPort;
        protected string _msgOutPort;
        protected string _reqPort;
        protected string[] _topics;
        protected Action<IServerConnection.AbsorberMessage> messageInCallback;
        protected Action<IServerConnection.AbsorberResponce> responceCallback;

        /// <summary>
        /// Created by Start and disposed by Stop. It holds at most one request.
        /// </summary>
        protected BlockingCollection<IServerConnection.AbsorberRequest> _requestQueue;
        protected CancellationTokenSource tokenSource;

        protected static readonly IMessage timeoutResponce = new GenericResponse { Description = "Message Timeout", Result = global::Absorber.Protocol.Result.Timeout };
        protected static readonly IMessage queueFullResponce = new GenericResponse { Description = "Resp Queue Full", Result = global::Absorber.Protocol.Result.Timeout };


        #endregion
        #region Properties
        public bool Disposed { get; protected set; }

        protected abstract Task MessageInWork();
        protected abstract Task RequestWork();
        protected abstract Task MessageOutWork(IServerConnection.AbsorberMessage message, CancellationToken token);

        public virtual void OnDisable()
        {
            this.Stop();
        }
        #endregion
        /// <summary>
        /// Clears Disposed, so a disposed instance can be initialised and started again. Start then
        /// creates a new queue and a new token source.
        /// </summary>
        public virtual void Init(string host, string subPort, string reqPort, string[] topics, Action<IServerConnection.AbsorberMessage> messageInCallback, Action<IServerConnection.AbsorberResponce> responceCallback)
        {
            Disposed = false;
            this._host = host;
            this._msgInPort = subPort;
            this._reqPort = reqPort;
            this._topics = topics;
            this.messageInCallback = messageInCallback;
            this.responceCallback = responceCallback;
        }
        public virtual void Start()
        {
            if (!this._clientCancelled)
                return;

            _clientCancelled = false;
            // With a capacity of 1, any further TryAdd fails while one request is still waiting to
            // be taken, and that caller gets the queue-full reply.
            _requestQueue = new BlockingCollection<IServerConnection.AbsorberRequest>(new ConcurrentQueue<IServerConnection.AbsorberRequest>(), 1);
            tokenSource = new CancellationTokenSource();

            // Both workers must return tasks, because Stop waits on both of them.
            this._messageInTask = MessageInWork();
            this._requestTask = RequestWork();

        }
        public virtual void Stop()
        {
            if (this._clientCancelled)
                return;

            this._clientCancelled = true;
            // Errors from cancelling, or from the worker tasks, are swallowed so the finally block
            // always disposes the queue and the source.
            try
            {
                // Cancelling first wakes a worker that is blocked taking from the queue.
                // CompleteAdding then refuses any further adds.
                this.tokenSource?.Cancel();
                this._requestQueue?.CompleteAdding();

                //Wait for tasks to complete. Some tasks never have an offset (Exit may be called before any message is received)
                Task.WaitAll(_messageInTask, _requestTask);
            }
            catch { }
            finally
            {
                this._requestQueue?.Dispose();
                this.tokenSource?.Dispose();
            }

        }

        public virtual void Dispose()
        {
            this.Stop();
            Disposed = true;
        }

        public void OnDestroy()
        {
            this.Dispose();
        }


        /// <summary>
        /// Never blocks: TryAdd with no timeout returns false at once when the queue is full. The
        /// caller then gets queueFullResponce, marked Result.Timeout, with its own metadata. Start
        /// must have run, because the queue is created there.
        /// </summary>
        public virtual void SendRequest(IServerConnection.AbsorberRequest request)
        {
            if (!_requestQueue.TryAdd(request))
            {
                var responce = new IServerConnection.AbsorberResponce() { message = queueFullResponce, metadata = request.metadata };
                responceCallback(responce);
            }
        }

        public virtual void SendMessage(IServerConnection.AbsorberMessage message)
        {
            // This guard ensures tokenSource exists and has not been disposed by Stop before its
            // token is read.
            if (this._clientCancelled || this.Disposed)
                return;

            MessageOutWork(message, this.tokenSource.Token);

        }


        /// <summary>
        /// Lazy logger, reset before scene load by the method below.
        /// </summary>
        static System.Lazy<Microsoft.Extensions.Logging.ILogger> _loggerLazy =
    new System.Lazy<Microsoft.Extensions.Logging.ILogger>(() => global::_Absorber.Core.Extensions.Logging.ZLog.GetLogger<ServerConnection>());

        static Microsoft.Extensions.Logging.ILogger Logger => _loggerLazy.Value;

        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
        static void OnRuntimeInitializeOnLoadMethod()
        {
            if (_loggerLazy.IsValueCreated)
            {
                _loggerLazy = new Lazy<Microsoft.Extensions.Logging.ILogger>(() => _Absorber.Core.Extensions.Logging.ZLog.GetLogger<ServerConnection>());
            }
        }
    }
}

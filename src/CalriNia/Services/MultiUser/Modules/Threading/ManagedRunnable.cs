/*
 * Base for objects whose Run body executes on a background thread owned by a ThreadManager, which
 * is created fresh on each Start. Subclasses call OnStarted, OnStopped, OnFailed and
 * OnDisconnected from Run to raise the matching events. Started is posted to the main thread
 * queue, while the others are raised on the calling thread. Run loops poll IsExited, which is read
 * from the thread manager, and Stop aborts that thread. Helpers backed by the service give
 * subclasses the serializer, the connection registry and logging.
 */
using System;
using System.Reflection;
using System.Threading;
using CalriNia.VeldeLin.Core.Application;
using CalriNia.VeldeLin.Definitions.Serialization;

namespace CalriNia.Services.MultiUser.Modules.Threading
{
    /// <summary>
    /// A class layout for adding a class with a separate background thread
    /// </summary>
    public abstract class ManagedRunnable : IManagedRunnable, IDisposable
    {
        
        #region Private Members
        
        private readonly MultiUserService _service;

        private BinarySerializationProvider _serializationProvider;

        private bool _isDisposed;

        #endregion Private Members

        public static bool UseDebugOutput = true;

        #region Public Members

        /// <summary>
        /// Contains the logic, normally it has 
        /// while(!IsExited)
        /// {}
        /// in it to keep it running until stopped
        /// </summary>
        public abstract void Run();

        /// <summary>
        /// Called when this runnable thread was successfully started
        /// </summary>
        public event Action<ManagedRunnable> Started = runnable => { };

        /// <summary>
        /// Called when this runnable was stopped upon calling <see cref="Stop"/>
        /// </summary>
        public event Action<ManagedRunnable> Stopped = runnable => { };

        /// <summary>
        /// Called when the thread crashed
        /// </summary>
        public event Action<FailedArgs> Failed = args => { };

        /// <summary>
        /// Unlike the other events, this one starts with no handler; all of them are invoked with
        /// ?. because ResetEvents can set them to null.
        /// </summary>
        public event Action<FailedArgs> Disconnected;

        /// <inheritdoc />
        protected ManagedRunnable(MultiUserService service)
        {
            _service = service;
        }

        #region Properties

        public MultiUserService Service => _service;

        protected MultiUserModel MultiUserModel => _service.MultiUserModel;

        protected BinarySerializationProvider SerializationProvider
        {
	        get
	        {
		        // Fetched from the service on first use and cached for the runnable's lifetime.
		        if (_serializationProvider != null)
		        {
			        return _serializationProvider;
		        }
		        
		        _serializationProvider = _service.GetSerializationProvider();
		        return _serializationProvider;
	        }
        }

        public ManagedNetworkingResources NetworkingResources => _service.ManagedNetworkingResources;
        protected NetworkConnectionRegistry NetworkConnectionRegistry => _service.NetworkConnectionRegistry;

        /// <summary>
        /// Null until Start runs, so Thread, Id and IsExited throw if read earlier.
        /// </summary>
        public IThreadManager ThreadManager { get; set; }

        public Thread Thread => ThreadManager.Thread;

        public int Id => ThreadManager.Id;

        protected bool IsExited => ThreadManager.IsExited;

        public bool IsRunning { get; protected set; }

        private string _name => nameof(ManagedRunnable);

        public virtual string Name
        {
	        get
	        {
		        // Reads the declaring type of the currently executing getter through reflection;
		        // _name is used only when no method information is available.
		        var type = MethodBase.GetCurrentMethod()?.DeclaringType;
		        if (type != null)
		        {
			        return type.Name;
		        }

		        return _name;
	        }
        }
        
        #endregion
        
        #endregion

        #region Public Methods

        public bool Start()
        {
            // Each call replaces ThreadManager, so a runnable can be started again once OnStopped
            // has reset the previous one's reference.
            ThreadManager = new ThreadManager<ManagedRunnable>(this);
            return ThreadManager.Start();
        }

        public bool Start(bool useRegistry)
        {
            ThreadManager = new ThreadManager<ManagedRunnable>(this);
            if (!useRegistry)
            {
                // Registration stays at the manager's default unless the caller opts out.
                ThreadManager.UseRegistration = false;
            }
            return ThreadManager.Start();
        }

        public void Deregister()
        {
            ThreadManager.Deregister();
        }
        #endregion Public Methods

        #region Protected Methods

        protected void OnStarted()
        {
            IsRunning = true;
            // Started is posted to the main thread queue, so handlers run later on that thread
            // rather than on this background thread.
            CalnoDex.EnqueueActionToMainThreadQueue(() => { Started?.Invoke(this); });
        }

        protected void OnStopped()
        {
            // Calling OnStopped when not running still resets the thread reference but raises no
            // Stopped event, so a second call stays quiet.
            if (!IsRunning)
            {
                ThreadManager.ResetReference();
                return;
            }
            IsRunning = false;
            // So we can start this runnable again
            ThreadManager.ResetReference();
            Stopped?.Invoke(this);
        }

        protected virtual void OnDisconnected(FailedArgs args)
        {
            // A stopped runnable's thread is aborted under Mono and raises nothing more; .NET cannot abort it, so it ends here.
            if (IsExited) return;
            Disconnected?.Invoke(args);
        }

        protected void OnFailed(FailedArgs args)
        {
            // As above: an aborted thread (Mono) only reports that it stopped.
            if (IsExited) { OnStopped(); return; }
            // The message prefers the full exception text, then ErrorMessage, then a generic
            // fallback. Failed is raised before OnStopped, so handlers still see the runnable
            // marked as running.
            string msg;
            if (args.Exception != null)
            {
                msg = args.Exception.ToString();
            }
            else if (!string.IsNullOrEmpty(args.ErrorMessage))
            {
                msg = args.ErrorMessage;
            }
            else
            {
                msg = "Some unknown error occured.";
            }

            _service.DebugLogWarning(msg);
            Failed?.Invoke(args);
            OnStopped();
        }

        public void Stop()
        {
	        // The null check means Stop has no effect if called before Start.
	        ThreadManager?.Abort();
        }

        /// <summary>
        /// Can be used to reset all variables if thread was stopped and 
        /// Start is supposed to be called again
        /// </summary>
        public virtual void Reset()
        {
            OnStopped();
        }

        protected void ResetEvents()
        {
            // Clears every handler, so later Stopped, Disconnected or Failed calls reach no one;
            // Started handlers are kept.
            Stopped = null;
            Disconnected = null;
            Failed = null;
        }

        #endregion Protected Methods
        

        public void DebugLog(string msg)
        {
            if (!UseDebugOutput)
            {
	            return;
            }
            _service?.DebugLog($"{Name}: {msg}.");
        }

        protected void DebugLogWarning(string msg)
        {
            if (!UseDebugOutput)
            {
                return;
            }
            // Unlike DebugLog, the message is passed on without the runnable's name.
            _service?.DebugLogWarning(msg);
        }

        #region Disposing

        /// <summary>
        /// Clean up with base GC mechanism
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
		
        protected virtual void Dispose(bool isDisposing)
        {
            // Every call after the first returns at once.
            if (_isDisposed)
            {
                return;
            }

            if (Service != null)
            {
                DebugLog("Disposing " + Name + ".");
            }

            if (isDisposing)
            {
                // Only call stop when thread actually started running to avoid null references
                if (IsRunning || (ThreadManager != null && !IsExited))
                {
                    Stop();
                }
            }

            // Finish Dispose
            _isDisposed = true;
        }

        #endregion
        
    }
}

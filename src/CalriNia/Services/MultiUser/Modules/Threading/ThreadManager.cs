/*
 * Runs an IManagedRunnable on a background thread and tracks it with the runnable's networking
 * resources. The manager also keeps a static list of started managers that every instance shares.
 * The constructor links the runnable to this manager and takes the new thread's managed id as the
 * manager's Id. Equality, hashing and the == and != operators all compare only that Id. Start
 * registers the thread, and Stop deregisters it, marks the manager as exited and resets the
 * runnable. Abort and Dispose both build on Stop.
 */
using System;
using System.Collections.Generic;
using System.Threading;

namespace CalriNia.Services.MultiUser.Modules.Threading
{
    public class ThreadManager : IThreadManager, IEquatable<ThreadManager>, IDisposable
    {
        public int Id => _id;
        public string Name => _runnable.Name;
        public bool UseRegistration { get; set; } = true;
        private ManagedNetworkingResources _networkingResources => _runnable.NetworkingResources;
        public IManagedRunnable Runnable => _runnable;
        public Thread Thread => _thread;
        public bool IsRunning => _runnable.IsRunning;
        public bool IsExited => _isExited;

        /// <summary>
        /// The counter and the started list are static, so every ThreadManager instance shares
        /// them.
        /// </summary>
        private static int _referenceCounter = 0;
        private int _id = -1;
        private readonly IManagedRunnable _runnable;
        private Thread _thread;
        private bool _isExited;
        private bool _isDisposed;

        private static readonly List<ThreadManager> _startedThreads = new();

        protected ThreadManager(IManagedRunnable runnable)
        {
            _runnable = runnable;
            runnable.ThreadManager = this;
            // A background thread does not keep the process alive once foreground threads end.
            _thread = new Thread(runnable.Run) { IsBackground = true };
            // The Id is fixed at construction from the thread object, before the thread starts.
            _id = _thread.ManagedThreadId;
        }

        public bool Start()
        {
            try
            {
                StartThread();
            }
            catch
            {
                // StartThread catches thread-start failures on its own, so Start returns false
                // only when an exception escapes that handler.
                return false;
            }

            return true;
        }

        private void StartThread()
        {
            // A manager that has been stopped is never started again, because _isExited is never
            // cleared.
            if (IsRunning || _isExited)
            {
                return;
            }

            if (UseRegistration)
            {
                // AddReference runs before the thread starts, so the entry is added while
                // IsRunning may still be false. The next ClearThreads call can prune it if the
                // runnable is not running by then.
                AddReference();
            }

            try
            {
                _thread.Start();
                _networkingResources.RegisterThread(this);
            }
            catch (Exception e)
            {
                _networkingResources.Service.DebugLogException(e);
                _networkingResources.DeregisterThread(this);
                // After a failed start the thread reference is dropped, so Deregister and Abort
                // return immediately from then on.
                _thread = null;
            }
        }

        public void Stop()
        {
            if (_thread != null)
            {
                _networkingResources?.DeregisterThread(this);
            }
            
            // Only a manager that is running and not yet exited gets marked as exited and has its
            // runnable reset; otherwise only the deregistration above happens.
            if (!(IsRunning && !_isExited))
            {
                return;
            }

            _isExited = true;
            _runnable.Reset();
        }

        public void Deregister()
        {
            if (_thread == null)
            {
                return;
            }
            _networkingResources.DeregisterThread(this);
            ClearThreads();
        }

        public void Abort()
        {
            if (_thread == null)
            {
                return;
            }
            Stop();
            // .NET (unlike Unity's Mono) cannot abort a thread: the stopped runnable's thread ends when its socket closes.
            try { _thread?.Abort(); } catch (PlatformNotSupportedException) { }
            _thread = null;
        }

        /// <summary>
        /// Adds this manager to the shared list once and counts it once. Before that, entries that
        /// are null, not running or exited are pruned.
        /// </summary>
        private void AddReference()
        {
            if (_startedThreads.Contains(this))
            {
                return;
            }
            ClearThreads();
            _referenceCounter++;
            _startedThreads.Add(this);
        }

        /// <summary>
        /// Undoes AddReference for this manager only when it is in the list, so repeated calls
        /// decrement the counter only once.
        /// </summary>
        public void ResetReference()
        {
            if (!_startedThreads.Contains(this))
            {
                return;
            }
            _referenceCounter--;
            _startedThreads.Remove(this);
            ClearThreads();
        }

        private void ClearThreads()
        {
            // After RemoveAt the index is stepped back, so the element that slid into the freed
            // slot is checked too.
            for (var i = 0; i < _startedThreads.Count; i++)
            {
                var thread = _startedThreads[i];

                if (thread == null || !thread.IsRunning || thread.IsExited)
                {
                    _startedThreads.RemoveAt(i);
                    i--;
                }
            }
        }

        public override string ToString()
        {
            return $"{Name},({_id})";
        }

        /// <summary>
        /// The hash uses the same Id as Equals, so two managers are equal exactly when they wrap
        /// the same managed thread id.
        /// </summary>
        public override int GetHashCode()
        {
            return Id.GetHashCode();
        }

        public bool Equals(ThreadManager other)
        {
            if (other == null)
                return false;
            return Id.Equals(other.Id);
        }

        public override bool Equals(object obj)
        {
            if (obj == null) return false;
            return obj is ThreadManager other && Equals(other);
        }

        public static bool operator ==(ThreadManager threadMan1, ThreadManager threadMan2)
        {
            // Two nulls compare equal, and one null against a non-null compares unequal. Otherwise
            // Id equality decides.
            if (ReferenceEquals(threadMan1, threadMan2))
                return true;
            if (threadMan1 is null)
                return false;
            if (threadMan2 is null)
                return false;
            return threadMan1.Equals(threadMan2);
        }

        public static bool operator !=(ThreadManager threadMan1, ThreadManager threadMan2)
        {
            if (ReferenceEquals(threadMan1, threadMan2))
                return false;
            if (threadMan1 is null)
                return true;
            if (threadMan2 is null)
                return true;
            return !threadMan1.Equals(threadMan2);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Later calls do nothing once disposed. A manager that is not running is only marked
        /// disposed, without Stop or Abort.
        /// </summary>
        protected virtual void Dispose(bool isDisposing)
        {
            if (_isDisposed)
            {
                return;
            }

            if (isDisposing && IsRunning)
            {
                Abort();
            }

            _isDisposed = true;
        }
    }


    /// <summary>
    /// The public constructor accepts only runnables of type T; the base constructor is protected.
    /// </summary>
    public class ThreadManager<T> : ThreadManager where T : IManagedRunnable
    {
        public ThreadManager(T client) : base(client)
        {
        }
    }
}

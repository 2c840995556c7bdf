/*
 * Tracks TCP listeners, TCP clients and ThreadManager instances in three collections, each locked
 * on itself, which other code fills through the Add and Register methods. Reset subscribes to the
 * Stopped event of each registered thread's runnable, then stops every listener, closes every
 * client and raises Stopped. As runnables report back, their threads are dropped, and aborted if
 * still running. When the last awaited runnable has reported, any leftover threads are cleared and
 * the listener and client pass runs again, raising Stopped a second time. Errors during Reset are
 * logged through the service, not thrown.
 */
namespace CalriNia.Services.MultiUser
{
    #region

    using System;
    using System.Collections.Generic;
    using System.Net.Sockets;
    using CalriNia.Services.MultiUser.Modules.Threading;

    #endregion

    /// <summary>
    /// Owns the listeners, clients and worker threads of a session so Reset can tear them down
    /// together. Reset closes listeners and clients at once, since a thread blocked on them ends only
    /// when they close, and again once every registered runnable has reported Stopped.
    /// </summary>
    public class ManagedNetworkingResources
    {
        private const string NAME = "Managed Networking Resources";
        private readonly MultiUserService _service;


        /// <summary>
        /// Set semantics mean adding the same listener twice keeps one entry, so Reset stops it
        /// once.
        /// </summary>
        private readonly HashSet<TcpListener> _managedTcpListeners = new HashSet<TcpListener>();

        private readonly HashSet<TcpClient> _managedTcpClients = new HashSet<TcpClient>();

        /// <summary>
        /// Unlike the other two collections this is a list, so RegisterThread's check keeps
        /// duplicates out and ClearNullRefs removes null entries.
        /// </summary>
        private readonly List<ThreadManager> _managedThreads = new List<ThreadManager>();

        /// <summary>
        /// Runnables whose Stopped event Reset is still waiting for; the second teardown in
        /// ManagedRunnable_Stopped runs once this becomes empty.
        /// </summary>
        private readonly HashSet<ManagedRunnable> _pendingThreadsToStop = new HashSet<ManagedRunnable>();
        public MultiUserService Service => _service;

        /// <summary>
        /// Starts with an empty handler, so it has a target even with no subscribers; it fires once
        /// from Reset and once more after the last awaited runnable stops.
        /// </summary>
        public event Action Stopped = () => { };
        public string Name      = NAME;

        public ManagedNetworkingResources(MultiUserService service)
        {
            _service = service;
        }


        private void OnStopped()
        {
            Stopped?.Invoke();
        }


        public void Reset()
        {
            try
            {
                // The subscriptions are made before the sockets close, so a runnable that stops as
                // its socket closes is already being watched.
                AbortManagedThreads();
                ResetAllListeners();
            }
            catch (Exception e)
            {
                // An exception from AbortManagedThreads lands here before ResetAllListeners runs,
                // so that call closes no listeners or clients.
                var msg = $"Failed to stop networking resources. {e}";
                Service.DebugLogWarning(msg);
                _service.DebugLogException(e);
            }
        }


        private void ResetAllListeners()
        {
            ResetManagedTcpListeners();
            ResetManagedTcpClients();
            OnStopped();
        }

        private void ResetManagedTcpListeners()
        {
            lock (_managedTcpListeners)
            {
                if (_managedTcpListeners.Count == 0)
                {
                    return;
                }

                foreach (var listener in _managedTcpListeners)
                {
                    // Null entries are skipped, and the set is cleared only after every listener
                    // has been stopped.
                    listener?.Stop();
                }

                _managedTcpListeners.Clear();
            }
        }

        private void ResetManagedTcpClients()
        {
            lock (_managedTcpClients)
            {
                if (_managedTcpClients.Count == 0)
                {
                    return;
                }

                foreach (var tcpClient in _managedTcpClients)
                {
                    // The null-conditional calls skip null entries, which the set can hold if
                    // AddTcpClient was given null.
                    tcpClient?.Close();
                    tcpClient?.Dispose();
                }

                _managedTcpClients.Clear();
            }
        }

        private void AbortManagedThreads()
        {
            lock (_managedThreads)
            {
                RegisterPendingThreadsToStop();
            }
        }

        private void RegisterPendingThreadsToStop()
        {
            // Clearing first gives a repeated Reset a fresh wait set; handlers subscribed by an
            // earlier Reset stay attached to runnables that have not stopped yet.
            _pendingThreadsToStop.Clear();
            foreach (var thread in _managedThreads)
            {
                // Each registered thread's Runnable is expected to be a ManagedRunnable; any other
                // type makes the cast throw, which Reset's catch logs.
                var runnable = (ManagedRunnable) thread.Runnable;
                // Two ThreadManagers sharing one runnable would otherwise subscribe the handler
                // twice; this check keeps it to one subscription.
                if (_pendingThreadsToStop.Contains(runnable)) continue;
                _pendingThreadsToStop.Add(runnable);
                runnable.Stopped += ManagedRunnable_Stopped;
            }
        }


        /// <summary>
        /// Runs once for each stopping runnable: it unsubscribes, removes the runnable from the
        /// wait set, removes its ThreadManager, and aborts that thread if it is still running.
        /// </summary>
        private void ManagedRunnable_Stopped(ManagedRunnable sender)
        {
            sender.Stopped -= ManagedRunnable_Stopped;
            if (_pendingThreadsToStop.Contains(sender))
            {
                _pendingThreadsToStop.Remove(sender);
            }

            if (sender.ThreadManager is ThreadManager managedThread && _managedThreads.Contains(managedThread))
            {
                try
                {
                    _managedThreads.Remove(managedThread);
                }
                catch (Exception)
                {
                    _service.DebugLogWarning(Name + ": Failed to remove thread.");
                }

                // The runnable has reported Stopped while its thread is still running, so the
                // thread is forced down with Abort.
                if (managedThread.IsRunning)
                {
                    var msg = sender.Name + " still alive. Aborting it.";
                    DebugLogWarning(msg);
                    managedThread.Abort();
                }
            }

            // Nothing more happens until every awaited runnable has reported; with three pending,
            // the first two calls return here and the third goes on.
            if (_pendingThreadsToStop.Count != 0) return;
            // Threads still listed at this point, whose runnables were not awaited or whose
            // removal failed, are logged and dropped.
            if (_managedThreads.Count > 0)
            {
                var msg = $"Could not remove some managed threads. Left {_managedThreads.Count}";
                Service.DebugLog(msg);
                _managedThreads.Clear();
            }

            // This second teardown catches listeners and clients added while the threads were
            // winding down, and raises Stopped again.
            ResetAllListeners();
        }

        public void AddTcpListener(TcpListener tcpListener)
        {
            lock (_managedTcpListeners)
            {
                _managedTcpListeners.Add(tcpListener);
            }
        }

        /// <summary>
        /// Only stops tracking the listener; it is not stopped, so the caller still owns it.
        /// </summary>
        public void RemoveTcpListener(TcpListener tcpListener)
        {
            lock (_managedTcpListeners)
            {
                if (!_managedTcpListeners.Contains(tcpListener))
                {
                    return;
                }

                _managedTcpListeners.Remove(tcpListener);
            }
        }

        public void AddTcpClient(TcpClient client)
        {
            lock (_managedTcpClients)
            {
                _managedTcpClients.Add(client);
            }
        }

        /// <summary>
        /// Only stops tracking the client; it is not closed or disposed here.
        /// </summary>
        public void RemoveTcpClient(TcpClient client)
        {
            lock (_managedTcpClients)
            {
                if (_managedTcpClients.Contains(client))
                {
                    _managedTcpClients.Remove(client);
                }
            }
        }

        /// <summary>
        /// Nulls are purged before the duplicate check. A duplicate is logged only when
        /// ManagedRunnable.UseDebugOutput is on, and is otherwise ignored without any message.
        /// </summary>
        public void RegisterThread(ThreadManager managedThread)
        {
            lock (_managedThreads)
            {
                ClearNullRefs();
                if (_managedThreads.Contains(managedThread))
                {
                    string msg = "Managed Networking Resources: failed to register thread.";
                    DebugLog(msg);
                    return;
                }

                _managedThreads.Add(managedThread);
            }
        }

        public void DeregisterThread(ThreadManager managedThread)
        {
            lock (_managedThreads)
            {
                if (!_managedThreads.Contains(managedThread))
                {
                    string msg = "Managed Networking Resources: Failed to deregister thread.";
                    DebugLog(msg);
                    return;
                }

                _managedThreads.Remove(managedThread);
                ClearNullRefs();
            }
        }

        /// <summary>
        /// Walks backwards so RemoveAt never shifts an item not yet visited; for [a, null, null],
        /// indices 2 and then 1 are removed, leaving [a].
        /// </summary>
        private void ClearNullRefs()
        {
            for (var i = _managedThreads.Count - 1; i >= 0; i--)
            {
                if (_managedThreads[i] == null)
                {
                    _managedThreads.RemoveAt(i);
                }
            }
        }


        /// <summary>
        /// Output depends on ManagedRunnable's static flag, so these messages are silent when it is
        /// off; Reset's catch logs directly through the service.
        /// </summary>
        private void DebugLog(string msg)
        {
            if (ManagedRunnable.UseDebugOutput)
            {
                _service.DebugLog(msg);
            }
        }

        private void DebugLogWarning(string msg)
        {
            if (ManagedRunnable.UseDebugOutput)
            {
                _service.DebugLogWarning(msg);
            }
        }
    }
}

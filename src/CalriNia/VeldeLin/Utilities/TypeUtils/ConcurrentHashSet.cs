/*
 * Wraps a HashSet in a ReaderWriterLockSlim so several threads can share it. Each Try method waits
 * up to lockTime milliseconds for the lock, returns false on timeout, and releases only a lock it
 * actually holds. Reads share the read lock, while changes take the write lock. Enumeration copies
 * the set into a list under the read lock, so callers iterate a snapshot. Dispose disposes the
 * lock, and the set must not be used afterwards.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;

namespace CalriNia.VeldeLin.Utilities.TypeUtils
{
    public class ConcurrentHashSet<T> : IEnumerable<T>, IDisposable
    {
        /// <summary>
        /// SupportsRecursion lets a thread that already holds this lock enter it again instead of
        /// throwing.
        /// </summary>
        private readonly ReaderWriterLockSlim _lock = new ReaderWriterLockSlim(LockRecursionPolicy.SupportsRecursion);
        private readonly HashSet<T>           _hashSet              = new HashSet<T>();

        public bool TryAdd(T item, int lockTime = 2)
        {
            try
            {
                // A false result means either a timeout or an item that was already present; the
                // return value alone does not tell which.
                if (!_lock.TryEnterWriteLock(lockTime))
                    return false;
                return _hashSet.Add(item);
            }
            finally
            {
                if (_lock.IsWriteLockHeld) _lock.ExitWriteLock();
            }
        }

        public bool TryClear(int lockTime = 2)
        {
            try
            {
                if (!_lock.TryEnterWriteLock(lockTime))
                    return false;
                _hashSet.Clear();
                return true;
            }
            finally
            {
                if (_lock.IsWriteLockHeld) _lock.ExitWriteLock();
            }
        }

        /// <summary>
        /// The return value says whether the lock was obtained. Membership comes back in result,
        /// which is false on timeout.
        /// </summary>
        public bool TryContains(T item, out bool result, int lockTime = 2)
        {
            try
            {
                if (!_lock.TryEnterReadLock(lockTime))
                {
                    result = false;
                    return false;
                }
                result = _hashSet.Contains(item);
                return true;
            }
            finally
            {
                if (_lock.IsReadLockHeld) _lock.ExitReadLock();
            }
        }

        public bool TryRemove(T item, int lockTime = 2)
        {
            try
            {
                if (!_lock.TryEnterWriteLock(lockTime))
                {
                    return false;
                }

                return _hashSet.Remove(item);
            }
            finally
            {
                if (_lock.IsWriteLockHeld) _lock.ExitWriteLock();
            }
        }

        public bool TryCount(out int count, int lockTime = 2)
        {
            try
            {
                if (!_lock.TryEnterReadLock(lockTime))
                {
                    // -1 marks a timed-out count and cannot be a real count.
                    count = -1;
                    return false;
                }

                count = _hashSet.Count;
                return true;
            }
            finally
            {
                if (_lock.IsReadLockHeld) _lock.ExitReadLock();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing && _lock != null)
                _lock.Dispose();
            
            // The finalizer also calls this, with disposing false, which skips the lock and only
            // clears the set.
            _hashSet?.Clear();
        }

        public IEnumerator<T> GetEnumerator()
        {
            _lock.EnterReadLock();
            try
            {
                return new List<T>(_hashSet).GetEnumerator();
            }
            finally
            {
                _lock.ExitReadLock();
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        ~ConcurrentHashSet()
        {
            this.Dispose(false);
        }
    }
}

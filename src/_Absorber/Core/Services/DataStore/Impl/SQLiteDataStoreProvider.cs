/*
 * Persists data-store items with SQLite, one database file per item type, named after the type and
 * placed under the cached data path. A static hook before scene load records that path and selects
 * the native SQLite provider. The add, get, remove and query methods each move to the thread pool
 * and return to the caller's synchronization context when they finish. Connections are created
 * lazily by GetDBConnection and cached per type behind a per-type reader-writer lock. A successful
 * get also rewrites the item's timestamp without waiting. If a connection can't be made, these
 * methods log a warning and return nothing or an empty result.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.Services.Abstract;
using _Absorber.Core.Services.DataStore.Abstract;
using _Absorber.Core.Services.Definition;
using _Absorber.Settings.Raw;
using Cysharp.Threading.Tasks;
using Microsoft.Extensions.Logging;
using ILogger = Microsoft.Extensions.Logging.ILogger;
using SQLite;
using SQLitePCL;
using UnityEngine;
using ZLogger;

namespace _Absorber.Core.Services.DataStore.Impl
{
    [AbsLog]
    public class SQLiteDataStoreProvider : IDataStoreProvider
    {
        /// <summary>
        /// Set once by OnBootstrap; while it is null, GetDBConnection throws before its try block,
        /// so the exception reaches the caller.
        /// </summary>
        private static string _cacheLocation;

        public event Action<ServiceState> StateChanged;

        /// <summary>
        /// BeforeSceneLoad runs after SubsystemRegistration, so the logger reset below has already
        /// happened when this logs.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
        private static void OnBootstrap()
        {
            try
            {
                _cacheLocation = DataPath.CachedDataPath;

                // The provider must be selected before any connection is opened.
                SQLitePCL.raw.SetProvider(new SQLite3Provider_e_sqlite3());
                Logger.ZLogInformation($"Loading Sqlite3 cache at location: {_cacheLocation}");
            }
            catch (Exception e)
            {
                // Only logged, so a failure to read the path leaves _cacheLocation null.
                Logger.ZLogError($"{e}");
            }
        }

        /// <summary>
        /// Create makes the file if it is missing, and FullMutex lets threads share one connection.
        /// </summary>
        const SQLite.SQLiteOpenFlags DefaultFlags = SQLite.SQLiteOpenFlags.Create | SQLite.SQLiteOpenFlags.FullMutex | SQLite.SQLiteOpenFlags.ReadWrite;


        /// <summary>
        /// Covers owners that never call Dispose; Dispose suppresses this finalizer.
        /// </summary>
        ~SQLiteDataStoreProvider()
        {
            Dispose();
        }

        public void SetPruningStateForType<T>(bool doPruning) where T : IDataStoreItem, new()
        {
            throw new NotImplementedException();
        }

        public async UniTask AddItem<T>(T item) where T : IDataStoreItem, new()
        {
            // Disposing this at method exit, early returns included, switches back to the context
            // the call started on.
            await using var foregroundReturn = UniTask.ReturnToCurrentSynchronizationContext(true);
            // Opening a connection for the first time blocks, so the work runs off the calling
            // thread.
            await UniTask.SwitchToThreadPool();
            {
                var dbCon = GetDBConnection<T>();
                if (dbCon == null)
                {
                    Logger.ZLogWarning($"Could not get DB Connection to add item {item}");
                    return;
                }
                item.Time = DateTime.Now;
                // InsertOrReplace makes this an upsert: a row with the same primary key is
                // overwritten.
                _ = await dbCon.InsertOrReplaceAsync(item, typeof(T));
            }
        }

        public async UniTask<T> GetItem<T>(string key) where T : IDataStoreItem, new()
        {
            await using var foregroundReturn = UniTask.ReturnToCurrentSynchronizationContext(true);
            await UniTask.SwitchToThreadPool();
            {
                var dbCon = GetDBConnection<T>();
                if (dbCon == null)
                {
                    Logger.ZLogWarning($"Could not get DB Connection to get item with key {key}");
                    return default;
                }
                // FindAsync looks up by primary key and yields null when no row matches.
                var item = await dbCon.FindAsync<T>(key);
                if (item != null)
                    UpdateTimestampAsync(item);
                return item;
            }
        }

        public async UniTask RemoveItem<T>(string key) where T : IDataStoreItem, new()
        {
            await using var foregroundReturn = UniTask.ReturnToCurrentSynchronizationContext(true);
            await UniTask.SwitchToThreadPool();
            {
                var dbCon = GetDBConnection<T>();
                if (dbCon == null)
                {
                    Logger.ZLogWarning($"Could not get DB Connection to delete item with key {key}");
                    return;
                }

                // A missing key deletes no rows and does not throw.
                _ = await dbCon.DeleteAsync<T>(key);
            }
        }

        public async UniTask<IEnumerable<T>> GetAllItems<T>() where T : IDataStoreItem, new()
        {
            await using var foregroundReturn = UniTask.ReturnToCurrentSynchronizationContext(true);
            await UniTask.SwitchToThreadPool();
            
            var dbCon = GetDBConnection<T>(); 
            if (dbCon != null)
                return await dbCon.Table<T>().ToListAsync().ConfigureAwait(true);
            
            Logger.ZLogWarning($"Could not get DB Connection to get all items of type {typeof(T)}");
            
            // An empty array rather than null, so callers can always enumerate the result.
            return Array.Empty<T>();
        }

        public async UniTask<IEnumerable<T>> GetAllItems<T>(Expression<Func<T, bool>> predicate) where T : IDataStoreItem, new()
        {
            await using var foregroundReturn = UniTask.ReturnToCurrentSynchronizationContext(true);
            await UniTask.SwitchToThreadPool();
            
            var dbCon = GetDBConnection<T>(); 
            if (dbCon != null) 
                return await dbCon.Table<T>().Where(predicate).ToListAsync().ConfigureAwait(true);
            
            Logger.ZLogWarning($"Could not get DB Connection to get all items that match a predicate of type {typeof(T)}");

            return Array.Empty<T>();
        }
        
        public void Dispose()
        {
            // Cancelled first, before connections and locks are torn down.
            _disposeSource.Cancel();
            foreach (var con in _typeConnections.Values)
            {
                try
                {
                    // CloseAsync is not awaited, so the catch only sees exceptions thrown while
                    // the call starts.
                    _ = con.CloseAsync();
                }
                catch { }
            }
            foreach (var rwlock in _cacheLockLookup.Values)
            {
                rwlock.Dispose();
            }
            _typeConnections.Clear();
            _cacheLockLookup.Clear();
            _disposeSource.Dispose();
            // Keeps the finalizer from running Dispose a second time.
            GC.SuppressFinalize(this);
        }


        /// <summary>
        /// One connection per item type, each backed by its own .db file.
        /// </summary>
        private readonly ConcurrentDictionary<Type, SQLiteAsyncConnection> _typeConnections = new ConcurrentDictionary<Type, SQLiteAsyncConnection>();

        /// <summary>
        /// Created on demand by GetDBConnection and released only by Dispose.
        /// </summary>
        private readonly ConcurrentDictionary<Type, ReaderWriterLockSlim> _cacheLockLookup = new();

        private readonly CancellationTokenSource _disposeSource = new CancellationTokenSource();

        /// <summary>
        /// Will get or create a new DB Connection for the given type
        /// On first access will block the current thread
        /// </summary>        
        /// <typeparam name="T">The type to create/get a</typeparam>
        /// <returns>A SQLite DB Connection</returns>
        private SQLiteAsyncConnection GetDBConnection<T>() where T : IDataStoreItem, new()
        {
            if (_cacheLocation == null)
            {
                throw new NullReferenceException("DB Location was null");
            }
            
            var type = typeof(T);
            
            // Under contention GetOrAdd may run the factory more than once, but only one lock is
            // stored and shared.
            var rwLock = _cacheLockLookup.GetOrAdd(type, (_) => new ReaderWriterLockSlim(LockRecursionPolicy.NoRecursion));
            
            try
            {
                rwLock.EnterReadLock(); // first obtain a read lock to see if we have a connection already exists
                try
                {
                    if (_typeConnections.TryGetValue(type, out var returnValue))
                        return returnValue;
                }
                finally
                {
                    rwLock.ExitReadLock();
                }

                // Only one thread can hold the upgradeable lock at a time, so the second check
                // below sees a connection made by a thread that got here first.
                rwLock.EnterUpgradeableReadLock(); // once we know there's no connection, we can still read the dictionary
                                                   // but there might be multiple threads trying to enter this scope concurrently
                try
                {
                    if (_typeConnections.TryGetValue(type, out var returnValue))
                        return returnValue;

                    try
                    {
                        // Waits until readers on the fast path above have left before the
                        // dictionary changes.
                        rwLock.EnterWriteLock(); // finally we enter the write lock and create a new connection
                        // Example: type NetworkDataStoreItem opens NetworkDataStoreItem.db in the
                        // cache folder; the true argument stores DateTime values as ticks.
                        var conn = new SQLiteAsyncConnection
                         ( Path.Combine(_cacheLocation, type.Name + ".db")
                         , DefaultFlags, true );
                        // Blocks until the table exists or missing columns are added, which is why
                        // the public methods switch to the thread pool first.
                        _ = conn.CreateTableAsync<T>().Result;
                        _typeConnections[type] = conn; // store the connection for reuse
                        return conn;
                    }
                    finally
                    {
                        rwLock.ExitWriteLock();
                    }

                }
                finally
                {
                    rwLock.ExitUpgradeableReadLock();
                }
            }
            catch (Exception ex)
            {
                Logger.ZLogError($"Severe Error in SQLite Database! {ex}");
                return null; // We do not want to rethrow, if we crash out and return here, we want the game to continue as if nothing happened
            }

        }


        /// <summary>
        /// Runs as async void, so callers can't await it; the catch keeps failures from escaping.
        /// </summary>
        private async void UpdateTimestampAsync<T>(T item) where T : IDataStoreItem, new()
        {
            try
            {
                item.Time = DateTime.Now;
                // Called only after GetDBConnection returned a connection for T, so the indexer
                // finds the cached entry.
                _ = await _typeConnections[typeof(T)].UpdateAsync(item);
            }
            catch { }
        }


        // -- Logging
        private static ILogger Logger => _loggerLazy.Value;

        private static Lazy<ILogger> _loggerLazy = new (() => ZLog.GetLogger<SQLiteDataStoreProvider>());
        /// <summary>
        /// If a logger was already created, a new Lazy replaces it so the next access builds a
        /// fresh logger.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void OnRuntimeInitializeOnLoadMethod()
        {
            if (_loggerLazy.IsValueCreated) 
                _loggerLazy = new (() => ZLog.GetLogger<SQLiteDataStoreProvider>());
        }
    }
}

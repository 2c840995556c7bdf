/*
 * Serializes startup across concurrent standalone processes by holding an exclusive handle on a
 * lock file in the cached data path. After assemblies load, GetBootLock keeps retrying the open
 * until it succeeds or 15 seconds pass. Before the first scene loads, ReleaseBootLock closes the
 * handle on a background thread 500 ms later. The next waiting process can then proceed. In the
 * editor no lock is taken, and release only disposes a null stream.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Settings.Raw;
using Microsoft.Extensions.Logging;
using UnityEngine;
using ZLogger;
using ILogger = Microsoft.Extensions.Logging.ILogger;

namespace _Absorber.Core.Utility.FileLock
{
    [AbsLog]
    public class BootLockManager
    {
        private static readonly Lazy<string> LockFilePathLazy = new(() => DataPath.CachedDataPath + "/_lockFile");
        private static string LockFilePath => LockFilePathLazy.Value;
        
        private static FileStream _lockStream;
        private static bool _isLocked;
        private static bool _failedToLock;

        private const int TimeoutMs = 15_000;
        private const int LockoutTimeMs = 500;

        private static Lazy<ILogger> _loggerLazy = new(() => ZLog.GetLogger<BootLockManager>());
        private static ILogger Logger => _loggerLazy.Value;

        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void OnRuntimeInitializeOnLoadMethod()
        {
            if (_loggerLazy.IsValueCreated)
            {
                _loggerLazy = new Lazy<ILogger>(() => ZLog.GetLogger<BootLockManager>());
            }
        }
    
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.AfterAssembliesLoaded)]
        public static void GetBootLock()
        {
            // locking is only needed when running standalone as this prevents problems 
            // with multiple concurrent instances crashing due to file collisions
            if (Application.isEditor)
            {
                return;
            }

            OnRuntimeInitializeOnLoadMethod();
            var watch = Stopwatch.StartNew();

            // The retry loop has no delay between attempts. It spins until the open succeeds, a
            // non-IO error ends it, or TimeoutMs elapses.
            while (!_isLocked && watch.ElapsedMilliseconds < TimeoutMs)
            {
                try
                {
                    // FileShare.None makes this open throw IOException while another process holds
                    // the file. That is the wait condition.
                    _lockStream = new FileStream(LockFilePath, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None);
                    _isLocked = true; //success
                }
                catch (IOException)
                {
                    // Records that at least one attempt was blocked, which selects the waited-for
                    // log message below.
                    if (!_failedToLock)
                    {
                        _failedToLock = true;
                    }
                }
                catch (Exception e)
                {
                    Logger.ZLogError($"Got exception setting up bootLock: {e.ToString()}");
                    // On any other error the loop exits with _isLocked set and no stream held, so
                    // startup continues without the lock.
                    _isLocked = true;
                }
            }

            watch.Stop();

            if (watch.ElapsedMilliseconds >= TimeoutMs)
            {
                Logger.ZLogError($"Timeout getting bootLock! Clients might be desynchronized");
            }

            if (_failedToLock)
            {
                Logger.ZLogInformation($"Client gained bootLock after waiting, starting normally. This took {watch.ElapsedMilliseconds} ms");
                return;
            }

            Logger.ZLogInformation($"No issues getting bootLock, proceeding normally");
        }

        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
        public static void ReleaseBootLock()
        {
            // A background thread delays the release so scene loading is not blocked for
            // LockoutTimeMs. A background thread also does not keep the process alive.
            new Thread(ResetBootLockAsync) { IsBackground = true }.Start();

            Logger.ZLogInformation($"Client is ready to release boot lock and will do so in {LockoutTimeMs} ms.");
        }

        private static void ResetBootLockAsync()
        {
            Thread.Sleep(LockoutTimeMs);
            _lockStream?.Dispose();
            _isLocked = false;
        }
    }
}

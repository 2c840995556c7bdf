/*
 * Marks a server run with a file so the next server start can tell whether the previous run ended
 * without a normal quit. Once the network manager is initialized and spawned, a server or host
 * sets HasCrashed from whether the marker exists, then writes a timestamp into it.
 * OnApplicationQuit deletes the marker, so it survives only a run that skipped that step. Clients
 * do nothing, and file errors are logged as warnings instead of being thrown.
 */
using System;
using System.IO;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.Managers.Absorber;
using _Absorber.Core.Network;
using _Absorber.Settings.Raw;
using _Absorber.Infrastructure.Managers.Network;
using Cysharp.Threading.Tasks;
using Microsoft.Extensions.Logging;
using ILogger = Microsoft.Extensions.Logging.ILogger;
using Unity.Netcode;
using UnityEngine;
using ZLogger;

namespace _Absorber.Infrastructure.Managers.Crash
{
    /// <summary>
    /// A very low execution order makes this Awake run before most other scripts.
    /// </summary>
    [DefaultExecutionOrder(-10001)]
    public class CrashManager : AbsorberManager<CrashManager>
    {
        private const string CrashFileName = "CrashMarker.txt";
        private string _crashMarkerFullPath;
        private bool _isServer;
        public bool HasCrashed { get; private set; }

        public override void Awake()
        {
            base.Awake();
            AwakeAsync().Forget();
        }

        private async UniTaskVoid AwakeAsync()
        {
            await UniTask.WaitUntil(() => AbsorberNetworkManager.Initialized && AbsorberNetworkManager.Instance.IsSpawned);
                
            // _isServer stays false until this point, so a quit before the network is spawned
            // leaves any marker untouched.
            _isServer = NetworkManager.Singleton.IsServer || NetworkManager.Singleton.IsHost;

            if (_isServer)
            {
                // The check must come before the write, otherwise the marker just created would
                // always report a crash.
                CheckCrashFile();
                CreateCrashMarker().Forget();
            }
        }

        private void OnApplicationQuit()
        {
            if (!_isServer)
                return;
            
            DeleteCrashMarker();
        }

        private async UniTaskVoid CreateCrashMarker()
        {
            try
            {
                // An existing marker, left by a run that did not quit normally, gets a new
                // timestamp line appended. Otherwise a fresh file is created with a single
                // timestamp.
                if (File.Exists(GetCrashMarkerPath()))
                {
                    await using var sw = new StreamWriter(GetCrashMarkerPath(), true);
                    await sw.WriteLineAsync($"{DateTime.Now}\n");
                }
                else
                {
                    await using var sw = File.CreateText(GetCrashMarkerPath());
                    sw.Write(DateTime.Now);
                }
            }
            catch (Exception e)
            {
                Logger.Warning(this, $"[{nameof(CrashManager)}] Failed to create CrashMarker: {e}");
            }
        }

        private void DeleteCrashMarker()
        {
            try
            {
                var path = GetCrashMarkerPath();
                if (File.Exists(path))
                    File.Delete(path);
            }
            catch (Exception e)
            {
                Logger.ZLogWarning($"[{nameof(CrashManager)}] Failed to delete CrashMarker: {e}");
            }
        }

        private void CheckCrashFile()
        {
            try
            {
                HasCrashed = File.Exists(GetCrashMarkerPath());
            }
            catch (Exception e)
            {
                Logger.ZLogWarning($"[{nameof(CrashManager)}] Failed to read CrashMarker: {e}");
            }
        }

        private string GetCrashMarkerPath()
        {
            // The path is built once and cached, with backslashes turned into forward slashes.
            return _crashMarkerFullPath ??= Path.Combine(DataPath.CachedDataPath, CrashFileName).Replace('\\', '/');
        }

        private static ILogger Logger => _loggerLazy.Value;
        private static Lazy<ILogger> _loggerLazy = new(() => ZLog.GetLogger<CrashManager>());

        /// <summary>
        /// Runs at the start of each play session and replaces an already created logger, so a
        /// logger from an earlier session is not reused.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void OnRuntimeInitializeOnLoadMethod()
        {
            if (_loggerLazy.IsValueCreated)
                _loggerLazy = new Lazy<ILogger>(() => ZLog.GetLogger<CrashManager>());
        }
    }
}

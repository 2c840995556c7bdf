/*
 * Builds a lookup from device model names to spawn blueprints by loading every asset with the
 * Addressables label "Blueprint", plus a defaults asset labelled "DeviceDefaults" that supplies a
 * fallback blueprint per sensor type. InitDataModel starts a fire-and-forget async load. Each
 * loaded blueprint flows through AddBlueprintToMap into _nameLookup, and the defaults asset goes
 * through RegisterDefaultsObject. A shared completion counter flips IsReady once both loads
 * finish. Until then, GetBlueprintFromIdentification returns null.
 */
using System;
using System.Collections.Generic;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Infrastructure.Devices.Abstract;
using _Absorber.Infrastructure.Managers.Addressable;
using _Absorber.Infrastructure.Managers.MapLocatables.Factory.Blueprint;
using Absorber.Protocol;
using Cysharp.Threading.Tasks;
using Microsoft.Extensions.Logging;
using ILogger = Microsoft.Extensions.Logging.ILogger;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;
using ZLogger;

namespace _Absorber.Infrastructure.Managers.MapLocatables.Devices.DataModels
{
    [AbsLog]
    public class AddressableDeviceDataModel : IDeviceDataModel
    {
        /// <summary>
        /// The TimeSpan arguments are days, hours, minutes and seconds, so each wait below is
        /// capped at 10 seconds.
        /// </summary>
        private static readonly TimeSpan TimeoutTimeSpan = new(0, 0, 0, 10);

        /// <summary>
        /// The Lazy wrapper defers logger creation until the first log call rather than doing it at
        /// type load.
        /// </summary>
        private static Lazy<ILogger> _loggerLazy = new(ZLog.GetLogger<AddressableDeviceDataModel>);

        private Dictionary<string, DeviceFactoryBlueprint>? _nameLookup;
        private AddressableDeviceDataModelDefaults? _defaultsLookup;

        private static ILogger Logger => _loggerLazy.Value;
        
        /// <summary>
        /// Counts finished load handles. It is reset to zero at the start of each init run, and a
        /// value of 2 (one per handle) means fully loaded.
        /// </summary>
        private int _mutex;
        private bool _isLoaded;

        public bool IsReady => _isLoaded;

        /// <summary>
        /// Stays true from the start of a load until it fully succeeds or fails, so repeated calls
        /// in between start no second load.
        /// </summary>
        private bool _isInInit;

        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void OnRuntimeInitializeOnLoadMethod()
        {
            // Runs at subsystem registration, before scenes load. If a logger was made in an
            // earlier play session whose statics survived, it is swapped for a new Lazy, so the
            // next log call fetches a fresh one from ZLog.
            if (_loggerLazy.IsValueCreated)
                _loggerLazy = new Lazy<ILogger>(ZLog.GetLogger<AddressableDeviceDataModel>);
        }

        public void InitDataModel()
        {
            if(_isInInit)
                return;

            _isInInit = true;
            InitDataModelAsync().Forget();
        }

        private async UniTaskVoid InitDataModelAsync()
        {
            // If ContentManager is still not ready after the timeout, loading goes ahead anyway
            // instead of aborting.
            await UniTask.WaitUntil(()=>ContentManager.IsInitialized).TimeoutWithoutException(TimeoutTimeSpan);

            _mutex = 0;

            Logger.ZLogDebug($"Init AddressableDataModel");

            _nameLookup ??= new Dictionary<string, DeviceFactoryBlueprint>();

            // Old entries are dropped and readiness cleared before reloading, so lookups return
            // null rather than stale blueprints during a reload.
            _nameLookup.Clear();
            _isLoaded = false;

            // AddBlueprintToMap is invoked once for each blueprint asset as it loads.
            AsyncOperationHandle handle1 =
                Addressables.LoadAssetsAsync<DeviceFactoryBlueprint>("Blueprint", AddBlueprintToMap);

            AsyncOperationHandle handle2 =
                Addressables.LoadAssetsAsync<AddressableDeviceDataModelDefaults>("DeviceDefaults",
                    RegisterDefaultsObject);

            // Each handle bumps the counter only when it completes. If one times out or fails, the
            // model stays not ready and a later InitDataModel call may try again.
            try
            {
                await UniTask.WhenAll(AwaitHandleLoaded(handle1).Timeout(TimeoutTimeSpan),
                    AwaitHandleLoaded(handle2).Timeout(TimeoutTimeSpan));
            }
            catch (Exception e)
            {
                Logger.ZLogError($"Failed to load {nameof(AddressableDeviceDataModel)}: {e.Message}");
                _isInInit = false;
            }
        }

        private async UniTask AwaitHandleLoaded(AsyncOperationHandle op)
        {
            await op;

            _mutex++;

            Logger.ZLogDebug($"Loaded part of AddressableDataModel ({op.DebugName})");

            // Only the second completed handle marks the model ready. For example, blueprints
            // finishing first give 1 and return early; the defaults finishing then give 2 and fall
            // through.
            if (_mutex < 2) return;

            Logger.ZLogDebug($"Fully loaded {nameof(AddressableDeviceDataModel)}!");

            _isLoaded = true;
            _isInInit = false;
        }

        /// <summary>
        /// Looks the model name up in _nameLookup first. On a miss it falls back to the defaults
        /// asset for the message's sensor type. It returns null before loading finishes or when no
        /// defaults asset was registered.
        /// </summary>
        public DeviceFactoryBlueprint? GetBlueprintFromIdentification(Identification message)
        {
            if (!_isLoaded || _nameLookup == null)
                return null;
            
            Logger.ZLogTrace($"Attempting to get a blueprint for model {message.Model}");

            if (_nameLookup.TryGetValue(message.Model, out DeviceFactoryBlueprint blueprint))
                return blueprint;

            Logger.ZLogTrace($"Could not find blueprint for {message.Model}, attempting to get the default blueprint!");

            if (_defaultsLookup != null) return _defaultsLookup.GetDefaultForSensorType(message.SensorType);

            return null;
        }

        public void AddBlueprintToMap(DeviceFactoryBlueprint blueprint)
        {
            Logger.ZLogTrace($"Attempting to add blueprint {blueprint.name} to the map");

            // The key is deviceIdentificationName when set, otherwise the blueprint's English
            // name.
            string keyValue = string.IsNullOrEmpty(blueprint.deviceIdentificationName)
                ? blueprint.GetEnglishName
                : blueprint.deviceIdentificationName;

            if (string.IsNullOrEmpty(keyValue))
            {
                Logger.ZLogError(
                    $"Blueprint {blueprint.name} could not build an identification string. It cannot be spawned!");
                return;
            }

            _nameLookup ??= new Dictionary<string, DeviceFactoryBlueprint>();
            
            // TryAdd keeps the first blueprint registered under a key, and later ones with the
            // same key are silently ignored.
            _nameLookup.TryAdd(keyValue, blueprint);
        }

        public void RegisterDefaultsObject(AddressableDeviceDataModelDefaults defaultsObject)
        {
            _defaultsLookup = defaultsObject;
        }
    }
}

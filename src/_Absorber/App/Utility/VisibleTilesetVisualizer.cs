/*
 * Shows one map pin per tileset known to the TilesetNetworkManager and colours it by load status.
 * CreatePreviewPin first waits for the scene to be ready, then builds pins behind a mutex sized by
 * MaxTilesetPinCreationThreads. It records each pin in _pinLookup by tile name so a name is never
 * built twice. OnTilesetStatusUpdated finds the pin by name, writes its colour and name
 * properties, and caches the status on the pin so the OnFullyBuilt handler replays the latest one.
 * Subscriptions to the manager's events are made in Awake and removed in OnDestroy.
 */
using System;
using System.Collections.Generic;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.Network;
using _Absorber.Core.Network.MapLocatable;
using _Absorber.Core.Network.Primatives;
using _Absorber.Core.Singleton;
using _Absorber.Core.Utility.Extensions;
using _Absorber.Infrastructure.Managers.Map;
using _Absorber.Infrastructure.Managers.MapLocatables.Factory.Abstract;
using _Absorber.Infrastructure.Managers.MapLocatables.Locatable;
using _Absorber.Infrastructure.Managers.Scenes;
using Cysharp.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Unity.Netcode;
using UnityEngine;
using ZLinq;
using Logger = AbsLogAttribute;

namespace _Absorber.App.Utility
{
    [Logger]
    public partial class VisibleTilesetVisualizer : MonoBehaviour
    {
        [SerializeField] private MapLocatableFactoryBlueprint pinBlueprint;

        /// <summary>
        /// Used for Hidden tiles; InProgress and Shown both use ActiveColor.
        /// </summary>
        private static readonly Color InactiveColor = new Color32(171, 171, 171, 255);

        private static readonly Color ActiveColor = new Color32(255, 242, 0, 255);
        private const int MaxTilesetPinCreationThreads = 2; // Two threads to ensure some kind of paralleism on average cores

        /// <summary>
        /// Keyed by tile name; the same key is used by CreatePreviewPin and OnTilesetStatusUpdated.
        /// </summary>
        private readonly Dictionary<string, UniversalMapLocatable> _pinLookup = new();

        private readonly UniMutex _mutex = new(MaxTilesetPinCreationThreads);

        [SerializeField] private Infrastructure.UI.ContextMenu.ContextOptionGroup _contextOptions;

        private void Awake()
        {
            AbsorberNetworkSingleton<TilesetNetworkManager>.Instance.OnTileListUpdated += OnTilesUpdated;
            AbsorberNetworkSingleton<TilesetNetworkManager>.Instance.OnTileUpdated += OnTilesetStatusUpdated;
        }

        private void OnDestroy()
        {
            AbsorberNetworkSingleton<TilesetNetworkManager>.Instance.OnTileListUpdated -= OnTilesUpdated;
            AbsorberNetworkSingleton<TilesetNetworkManager>.Instance.OnTileUpdated -= OnTilesetStatusUpdated;
        }

        

        private async UniTaskVoid CreatePreviewPin(TilesetNetworkManager.NetcodeTileStatus data)
        {
            // 1) Wait for the scene to be ready
            if (!MonoBehaviourSingleton<SceneTransitionManager>.Instance.IsSceneReady())
                await UniTask.WaitUntil(() => MonoBehaviourSingleton<SceneTransitionManager>.Instance.IsSceneReady(),
                    cancellationToken: destroyCancellationToken);

            // 2) Acquire the mutex in a cancellation‐safe way
            if (destroyCancellationToken.IsCancellationRequested)
                return;

            // The handle is disposed in the finally block on every path, including the early
            // returns for an existing pin or a failed build.
            var mutexInst = _mutex.GetMutex(destroyCancellationToken);
            try
            {
                // 3) Wait for the mutex
                await mutexInst.AwaitOrEnterMutex();

                var forecastName = data.tileName.Value;
                // A tile name that already has a pin is skipped, so repeated messages for one tile
                // build no duplicate pin.
                if (_pinLookup.ContainsKey(forecastName))
                    return;


                var locatable = MonoBehaviourSingleton<MapLocatableFactory>.Instance.BuildLocatable(
                    pinBlueprint, data.tileLocation.ToLocation(), $"{forecastName}'s Preview Pin");

                if (locatable == null)
                    return;

                // Stored before the cache and the build hook are set, so status updates that
                // arrive before the build finishes find the pin and update its cached status.
                _pinLookup[forecastName] = locatable;
                locatable.GetOrCreateMapLocatableCachedValue<TilesetNetworkManager.NetcodeTileStatus>().LastKnownValue =
                    data;
                // The first colour and name are applied only once the locatable is fully built,
                // using the latest status cached on the pin.
                locatable.OnFullyBuilt += () =>
                {
                    // Reads the cache when the build completes, so the pin gets the newest status
                    // rather than the data captured at creation.
                    OnTilesetStatusUpdated(locatable
                        .GetOrCreateMapLocatableCachedValue<TilesetNetworkManager.NetcodeTileStatus>().LastKnownValue);
                };
            }
            finally
            {
                // 4) Always release the mutex
                mutexInst?.Dispose();
            }
        }


        private void OnTilesetStatusUpdated(TilesetNetworkManager.NetcodeTileStatus status)
        {
            // A status for a tile that has no pin only logs a warning and changes nothing.
            var forecastName = status.tileName.ToString();

            if (!_pinLookup.TryGetValue(forecastName, out var locatable))
            {
                Logger.Warning(this, $"Could not find pin {forecastName} in pin collection!");
                return;
            }

            var isLoadedProp   = new MapLocatableColorProperty { Color = Color.white };
            var pinTextProperty = new MapLocatableNameProperty  { Name  = forecastName };  

            // An unlisted enum value throws ArgumentOutOfRangeException before either property is
            // written.
            isLoadedProp.Color = status.isVisible switch
            {
                TilesetPinManager.TileLoadStatus.Hidden   => InactiveColor,
                TilesetPinManager.TileLoadStatus.InProgress
                or TilesetPinManager.TileLoadStatus.Shown  => ActiveColor,
                _ => throw new ArgumentOutOfRangeException(nameof(status), status, null)
            };
            locatable.LocatableProperties.UpdateValueOfProperty(isLoadedProp);
            locatable.LocatableProperties.UpdateValueOfProperty(pinTextProperty); 

            // The update event is raised by hand only for blueprints that are not networked.
            if (!locatable.baseBlueprint.IsNetworkedBlueprint)
                locatable.LocatableProperties.OnPropertiesUpdated?.Invoke();

            // Cached after the properties are written, so a later OnFullyBuilt replays this
            // status.
            locatable.GetOrCreateMapLocatableCachedValue<TilesetNetworkManager.NetcodeTileStatus>().LastKnownValue =
                status;
        }
    }
}

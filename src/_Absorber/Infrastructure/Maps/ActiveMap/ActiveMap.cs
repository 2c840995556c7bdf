/*
 * Holds the single active map in static state and exposes it, its related components and data
 * derived from it. Setup stores the map and creates a cancellation source linked to the map's
 * destruction. It also subscribes to map updates and to pointer enter and exit. Clear undoes those
 * subscriptions and resets the cached state. Component accessors return a cached component or look
 * one up on the map or its parent, logging an error when no map is set. A map update sets a moved
 * flag that a delayed task clears 333 ms plus one frame after the latest update, and IsMapStatic
 * reads that flag.
 */
#nullable enable
using System;
using System.Threading;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.Maps.Absorber;
using _Absorber.Core.Maps.Jobs;
using _Absorber.Core.Maps.Locations;
using _Absorber.Infrastructure.Extensions.Locations;
using _Absorber.Infrastructure.InputManager.Abstract;
using _Absorber.Infrastructure.Managers.Network.Maps;
using _Absorber.Infrastructure.Managers.Network.Utility;
using Cysharp.Threading.Tasks;
using Microsoft.Extensions.Logging;
using ILogger = Microsoft.Extensions.Logging.ILogger;
using Unity.Mathematics;
using UnityEngine;
using UnityEngine.EventSystems;
using ZLogger;

namespace _Absorber.Infrastructure.Maps.ActiveMap
{
    [AbsLog]
    public static class ActiveMap
    {
        #region Backing Fields
        /// <summary>
        /// Component caches; a non-null cached value is returned without checking Current again.
        /// </summary>
        private static MapSDKNetworkRPC? _networkRPC;
        private static AbsorberMap? _renderer;
        private static NetworkObjectOwnershipManager? _ownershipManager;
        private static MapEventReceiverBase? _eventReceiver;
        #endregion

        #region Reset Move Checking
        private static bool _hasMapMovedRecently;
        /// <summary>
        /// Replaced on every map update; cancelling the old source stops its pending reset, so only
        /// the latest update can clear the moved flag.
        /// </summary>
        private static CancellationTokenSource? _moveCts;
        /// <summary>
        /// Quiet period after the last update before the map counts as static again.
        /// </summary>
        private const int MapMoveResetMs = 333;
        #endregion

        #region Public Fields
        public static AbsorberMap? Current { get; private set; }
        public static bool IsInvalid => Current == null;
        public static bool IsValidAndLoaded => !IsInvalid && Current!.HasMapLoaded;
        /// <summary>
        /// False while no loaded map exists, or for roughly MapMoveResetMs plus one frame after the
        /// latest update.
        /// </summary>
        public static bool IsMapStatic => IsValidAndLoaded && !_hasMapMovedRecently;
        public static bool IsPointerHovering { get; private set; }
        /// <summary>
        /// Current is only dereferenced when set, so reading this with no active map logs an
        /// error in TryAssignComponent and returns null.
        /// </summary>
        public static MapSDKNetworkRPC? NetworkRPC =>
            TryAssignComponent(_networkRPC, Current != null ? Current.transform.parent : null!);

        /// <summary>
        /// Looked up on the map's parent transform, the same way as NetworkRPC.
        /// </summary>
        public static NetworkObjectOwnershipManager? NetworkOwnershipManager =>
            TryAssignComponent(_ownershipManager, Current != null ? Current.transform.parent : null!);

        /// <summary>
        /// Looks up the AbsorberMap component on Current itself.
        /// </summary>
        public static AbsorberMap? Renderer => TryAssignComponent(_renderer);

        public static MapEventReceiverBase? EventReceiver
        {
            get
            {
                // Unlike TryAssignComponent, this checks Current before the cache and clears the
                // cache when no map is set.
                if (GuardCurrent())
                {
                    Logger.ZLogError($"Trying to access ActiveMap component: {typeof(MapEventReceiverBase)} while ActiveMap is null!");
                    _eventReceiver = null;
                    return null;
                }

                if (_eventReceiver != null) return _eventReceiver;
                // The receiver is kept only if it casts to MapEventReceiverBase; a null result is
                // not cached, so the next read tries again.
                _eventReceiver = Renderer!.EventReceiver as MapEventReceiverBase;
                return _eventReceiver;
            }
        }
        #endregion

        #region Setup and Usage

        /// <summary>
        /// A null map is logged and ignored, and the previously stored map stays in place.
        /// </summary>
        public static void Setup(AbsorberMap? map)
        {
            if (map == null)
            {
                Logger.ZLogError($"Trying to set a null map");
                return;
            }

            Current = map;
            // Linking to destroyCancellationToken stops a pending reset once the map is destroyed.
            _moveCts = CancellationTokenSource.CreateLinkedTokenSource(map.destroyCancellationToken);
            map.OnMapUpdated += OnMapUpdated;
            // EventReceiver resolves through Current, so it must be read after Current is
            // assigned.
            if (EventReceiver != null)
            {
                EventReceiver.PointerEnterEvent += OnPointerEnter;
                EventReceiver.PointerExitEvent += OnPointerExit;
            }
        }

        public static void Clear()
        {
            // Unsubscribing happens before Current is nulled because EventReceiver resolves
            // through Current.
            if (Current != null)
            {
                Current.OnMapUpdated -= OnMapUpdated;
                if (EventReceiver != null)
                {
                    EventReceiver.PointerEnterEvent -= OnPointerEnter;
                    EventReceiver.PointerExitEvent -= OnPointerExit;
                }
            }

            Current = null;
            _networkRPC = null;
            _renderer = null;
            _eventReceiver = null;
            IsPointerHovering = false;
            // Cancelling stops any pending reset, so _hasMapMovedRecently keeps its current value.
            _moveCts?.Cancel();
        }

        #endregion

        #region Default Data

        /// <summary>
        /// Static read-only default whose values are set once during type initialization.
        /// </summary>
        public static readonly Location DefaultSpawnLocation = new()
        {
            Longitude = 35.44096699688114,
            Latitude = 32.981722258103034,
            Altitude = 15.5f,
            RelativeAltitude = 0.0f
        };

        #endregion

        #region Misc Methods

        /// <summary>
        /// Snapshots the map's matrices, center and scale data into a struct for jobs; with no map
        /// it returns default(MapJobStruct).
        /// </summary>
        public static MapJobStruct GetMapJobData()
        {
            if (Current == null)
                return default;

            return new MapJobStruct
            {
                mapLocalToWorld = Current.transform.localToWorldMatrix,
                mapWorldToLocal = Current.transform.worldToLocalMatrix,
                mapCenter = Current.GetMapCenterLatLong().LocationToGeoLatLon().ToMercatorCoordinate(),
                zoomLevel = Current.GetZoomLevel() - Current.GetMapDetail(),
                elevationScale = Current.ElevationScale,
                elevationBaseline = Current.ElevationBaseline,
                localMapBaseHeight = Current.LocalMapBaseHeight,
                unityToMapScaleRatio = Current.GetMapScalingRatio(),
                mapSize = Current.GetMapDimensions()
            };
        }

        private static void OnMapUpdated()
        {
            // Cancelling first keeps an earlier timer from clearing the flag; updates at 0 ms and
            // 200 ms clear it near 533 ms plus a frame, not at 333 ms.
            _moveCts?.Cancel();
            _hasMapMovedRecently = true;
            // This handler is subscribed only while a map is set, and Clear unsubscribes it before
            // nulling Current.
            _moveCts = CancellationTokenSource.CreateLinkedTokenSource(Current!.destroyCancellationToken);
            ResetMoveCheck(_moveCts.Token).Forget();
        }

        private static async UniTaskVoid ResetMoveCheck(CancellationToken token)
        {
            // SuppressCancellationThrow turns cancellation into a normal return, so the token
            // check below decides whether the flag is cleared.
            await UniTask.Delay(MapMoveResetMs, cancellationToken: token).SuppressCancellationThrow();
            await UniTask.NextFrame(token).SuppressCancellationThrow();
            if (token.IsCancellationRequested)
                return;
            _hasMapMovedRecently = false;
        }

        /// <summary>
        /// Hover state follows the receiver's exit and enter events.
        /// </summary>
        private static void OnPointerExit(PointerEventData obj)
        {
            IsPointerHovering = false;
        }

        private static void OnPointerEnter(PointerEventData obj)
        {
            IsPointerHovering = true;
        }

        #endregion

        #region  Helpers

        /// <summary>
        /// Current may be null here; the overload checks GuardCurrent before target is used.
        /// </summary>
        private static T? TryAssignComponent<T>(T? assignee)
            where T : Component => TryAssignComponent(assignee, Current!);

        /// <summary>
        /// A cached value wins even if Current has changed; otherwise, no map logs an error and a
        /// missing component logs a warning, and both return null.
        /// </summary>
        private static T? TryAssignComponent<T>(T? assignee, Component target)
            where T : Component
        {
            if (assignee != null)
                return assignee;

            if (GuardCurrent())
            {
                Logger.ZLogError($"Trying to access ActiveMap component: {typeof(T)} while ActiveMap is null!");
                return null;
            }

            if (target.TryGetComponent(out assignee))
                return assignee;

            WarnNoComponentAttached<T>();
            return null;
        }

        private static void WarnNoComponentAttached<T>()
            where T : Component
        {
            Logger.ZLogWarning($"No component of type {typeof(T)} attached to ActiveMap");
        }

        /// <summary>
        /// True means no map is set, which callers treat as the failure case.
        /// </summary>
        private static bool GuardCurrent()
        {
            return Current == null;
        }

        #endregion

        #region Logger

        /// <summary>
        /// Same lazy logger and reset-on-load pattern as elsewhere, keyed by the class name.
        /// </summary>
        static ILogger Logger => _loggerLazy.Value;
        private static Lazy<ILogger> _loggerLazy = new(() => ZLog.GetLogger(nameof(ActiveMap)));

        //Call this on Load
        [UnityEngine.RuntimeInitializeOnLoadMethod(UnityEngine.RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void OnRuntimeInitializeOnLoadMethod()
        {
            if (_loggerLazy.IsValueCreated)
                _loggerLazy = new(() => ZLog.GetLogger(nameof(ActiveMap)));
        }

        #endregion
    }
}

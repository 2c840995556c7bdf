/*
 * Creates a map marker from a VFX prefab at a serialized Location, then keeps it visible only
 * while its position falls inside the active map's bounds. Start launches an async routine that
 * waits for the map to finish loading. It then asks the MarkerManager singleton for a
 * StaticMapMarker and begins a polling loop. Each poll converts the marker's map coordinates to a
 * world point and tests it against the map's bounding collider. The marker field is set only after
 * loading completes, so the polling loop starts only after it exists.
 */
using System;
using _Absorber.Core.Events.AbsorberUI;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.Maps.Absorber;
using _Absorber.Core.Maps.Locations;
using _Absorber.Core.Singleton;
using _Absorber.Infrastructure.Managers.Marker;
using _Absorber.Infrastructure.Managers.Marker.Manager;
using _Absorber.Infrastructure.Managers.MapLocatables.Service;
using _Absorber.Infrastructure.Maps.ActiveMap;
using _Absorber.Infrastructure.Maps.Extensions;
using Cysharp.Threading.Tasks;
using Microsoft.Extensions.Logging;
using UnityEngine;

namespace _Absorber.App.Markers
{
    [AbsLog]
    [Obsolete]
    public class VFXMarkerBuilder : Sirenix.OdinInspector.SerializedMonoBehaviour
    {
        [SerializeField] GameObject vfxPrefab;
        [SerializeField] Location markerLoc;
        
        private Marker marker;

        /// <summary>
        /// The logger is created lazily on first use through the ZLog factory.
        /// </summary>
        private static Microsoft.Extensions.Logging.ILogger Logger => _loggerLazy.Value;

        private static Lazy<Microsoft.Extensions.Logging.ILogger> _loggerLazy =
            new(() => ZLog.GetLogger<VFXMarkerBuilder>());

        /// <summary>
        /// Runs early when play starts. When domain reload is disabled, statics survive between
        /// play sessions, so a logger already created is replaced with a fresh lazy one.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void OnRuntimeInitializeOnLoadMethod()
        {
            if (_loggerLazy.IsValueCreated)
                _loggerLazy = new Lazy<Microsoft.Extensions.Logging.ILogger>(() => ZLog.GetLogger<VFXMarkerBuilder>());
        }

        private void Start()
        {
            // The token is cancelled when this object is destroyed, which ends the wait for map
            // loading.
            StartAsync(this.GetCancellationTokenOnDestroy()).Forget();
        }

        private async UniTaskVoid StartAsync(System.Threading.CancellationToken cancelToken)
        {
            // Without a prefab nothing is built and no polling starts.
            if (vfxPrefab == null) return;
            
            await UniTask.WaitUntil(() => ActiveMap.Current.IsMapFullyLoaded, PlayerLoopTiming.Update, cancelToken);

            var markerProps = new MarkerProperties(vfxPrefab, MarkerType.NARRATIVE, false);

            // A new Guid in the name keeps each marker's name distinct when several builders
            // exist.
            marker = MonoBehaviourSingleton<MarkerManager>.Instance.CreateNewMarker<StaticMapMarker>(markerProps,
                markerLoc, "VFX Marker:" + Guid.NewGuid());

            VisualStatusUpdate(cancelToken).Forget();
        }

        private async UniTaskVoid VisualStatusUpdate(System.Threading.CancellationToken cancelToken)
        {
            // Polls every 0.25 seconds. The loop ends when the component is found disabled at the
            // top of an iteration.
            while (enabled)
            {
                await UniTask.Delay(TimeSpan.FromSeconds(0.25f), false, PlayerLoopTiming.Update);
                UpdateVisualStatus();
            }
        }

        private void UpdateVisualStatus()
        {
            var boundingCollider = ActiveMap.Current.GetBoundingCollider();
            var worldPos = MonoBehaviourSingleton<LocationMapService>.Instance
                .MapToWorldPosition(marker.MapCoords);
            // ClosestPoint returns the input point unchanged when it lies inside or on the
            // collider. The exact equality therefore means "inside the map bounds", and the marker
            // is shown only in that case.
            marker.gameObject.SetActive(boundingCollider.ClosestPoint(worldPos) == worldPos);
        }

        /// <summary>
        /// Converts this object's current world position to latitude, longitude and altitude on the
        /// active map and stores the result as markerLoc. It does nothing when no map is active.
        /// </summary>
        private void WorldToLocHelper()
        {
            var map = ActiveMap.Current;
            if (map == null) return;
            var loc = ActiveMapExtensions.TransformWorldPointToLatLonAlt(map, transform.position);
            
            Logger.Debug(this, $"Setting to {loc}");
            markerLoc = new Location()
            {
                Latitude = loc.LatitudeInDegrees,
                Longitude = loc.LongitudeInDegrees,
                Altitude = (float)loc.AltitudeInMeters
            };
        }
    }
}

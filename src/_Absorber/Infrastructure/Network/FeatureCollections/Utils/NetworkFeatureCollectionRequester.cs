/*
 * Keeps a NetworkFeatureCollection in step with the visible map by polling the map view from an
 * async loop. Each pass decides whether to update, clear or leave the collection, based on whether
 * the map is loaded, the zoom has changed, or the view's center has left a dead-zone box saved at
 * the last update. Between passes it waits for the map to stop and start again, or for the
 * collection to be re-enabled, so features reload only after the view settles. Start restarts the
 * loop with a fresh token linked to the collection's despawn, and Stop cancels it.
 */
using System;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Infrastructure.Maps.ActiveMap;
using _Absorber.Infrastructure.Maps.Extensions;
using Absorber;
using Cysharp.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Microsoft.Geospatial;
using System.Threading;
using UnityEngine;
using ZLogger;


namespace _Absorber.Infrastructure.Network.FeatureCollections.Utils
{
    [AbsLog]
    public class NetworkFeatureCollectionRequester
    {
        /// <summary>
        /// Dead-zone box and zoom from the last update; a new update happens only when the center
        /// leaves the box or the zoom moves by ZoomEpsilon or more.
        /// </summary>
        private GeoBoundingBox _previousBox;
        private float _previousZoom;

        private CancellationTokenSource _cts;
        private readonly NetworkFeatureCollection _targetCollection;

        private enum CollectionAction
        {
            None,
            Update,
            Clear
        }

        public NetworkFeatureCollectionRequester(NetworkFeatureCollection collection)
        {
            // Linked to the collection's despawn token so the loop ends when the collection
            // despawns.
            _cts = CancellationTokenSource.CreateLinkedTokenSource(collection.GetCancellationTokenOnDespawn());
            _targetCollection = collection;
        }

        public void Start()
        {
            // Clearing the saved bounds makes the first pass of the new loop return Update
            // whenever the map is loaded.
            ResetBounds();
            if (!_cts.IsCancellationRequested)
            {
                _cts.Cancel();
            }

            _cts = CancellationTokenSource.CreateLinkedTokenSource(_targetCollection.GetCancellationTokenOnDespawn());
            RequestBounds(_targetCollection, _cts.Token).Forget();
        }

        public void Stop()
        {
            if (!_cts.IsCancellationRequested)
                _cts.Cancel();
        }

        private async Cysharp.Threading.Tasks.UniTask RequestBounds(NetworkFeatureCollection collection,
            CancellationToken token)
        {
            while (!token.IsCancellationRequested)
            {
                var action = CheckBounds();
                // A disabled collection is cleared whatever the bounds say.
                if (collection.IsDisabled) action = CollectionAction.Clear;

                switch (action)
                {
                    case CollectionAction.Update:
                        Logger.ZLogTrace($"Updating features for {collection.LayerName}");
                        collection.UpdateFeatures();
                        break;
                    case CollectionAction.Clear:
                        Logger.ZLogTrace($"Clearing features for {collection.LayerName}");
                        collection.ClearFeatureCollection_ServerOnly();
                        break;
                    case CollectionAction.None:
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }

                // Cancellation is checked by hand after each wait because the waits suppress the
                // cancellation exception.
                await Cysharp.Threading.Tasks.UniTask.NextFrame(token).SuppressCancellationThrow();

                if (token.IsCancellationRequested)
                    return;

                // After a pass with a stopped map, waits for it to start moving, or for the
                // collection to be disabled.
                if (ActiveMap.IsMapStatic)
                {
                    await Cysharp.Threading.Tasks.UniTask
                        .WaitUntil(() => !ActiveMap.IsMapStatic || collection.IsDisabled,
                            Cysharp.Threading.Tasks.PlayerLoopTiming.Update, token).SuppressCancellationThrow();
                    if (token.IsCancellationRequested)
                        return;
                }

                // While disabled, waits for re-enable and then resets the bounds so the next pass
                // reloads features.
                if (collection.IsDisabled)
                {
                    await Cysharp.Threading.Tasks.UniTask.WaitUntil(() => !collection.IsDisabled,
                        Cysharp.Threading.Tasks.PlayerLoopTiming.Update, token).SuppressCancellationThrow();
                    if (token.IsCancellationRequested)
                        return;

                    //This will flush the logic to Reset the bounds and trigger a load the next frame
                    ResetBounds();
                }

                // Waits for the map to stop moving before the next pass, so features are requested
                // only once a view settles.
                if (!ActiveMap.IsMapStatic)
                {
                    await Cysharp.Threading.Tasks.UniTask.WaitUntil(() => ActiveMap.IsMapStatic,
                        Cysharp.Threading.Tasks.PlayerLoopTiming.Update, token).SuppressCancellationThrow();
                    if (token.IsCancellationRequested)
                        return;
                }
            }
        }

        private CollectionAction CheckBounds()
        {
            // No valid loaded map clears the collection rather than keeping stale features.
            if (!ActiveMap.IsValidAndLoaded)
                return CollectionAction.Clear;
            var newBox = ActiveMap.Current.GetMapGeoBoundingBox();
            var newCenter = newBox.Center;
            float zoom = ActiveMap.Current.GetZoomLevel();
            // Both checks must pass to skip: a zoom change of 0.5 or more forces an update even if
            // the center stays inside the box.
            if (Mathf.Abs(_previousZoom - zoom) < ZoomEpsilon && _previousBox.Intersects(newCenter))
                return CollectionAction.None;

            // Half-extents of the view, measured from center to top right; with center latitude 10
            // and top right 12 this is -2.
            var latDelta = newCenter.LatitudeInDegrees - newBox.TopRight.LatitudeInDegrees;
            var lonDelta = newCenter.LongitudeInDegrees - newBox.TopRight.LongitudeInDegrees;
            var boundBuilder = new GeoBoundingBoxBuilder();
            boundBuilder.Grow(new LatLon(newCenter.LatitudeInDegrees + latDelta * DeadZoneScale,
                newCenter.LongitudeInDegrees + lonDelta * DeadZoneScale));
            boundBuilder.Grow(new LatLon(newCenter.LatitudeInDegrees - latDelta * DeadZoneScale,
                newCenter.LongitudeInDegrees - lonDelta * DeadZoneScale));
            // The box spans center ± half-extents × DeadZoneScale, so in the example latitude 9 to
            // 11, the middle half of the view on each axis.
            _previousBox = boundBuilder.ToGeoBoundingBox();
            _previousZoom = zoom;
            return CollectionAction.Update;
        }

        private void ResetBounds()
        {
            _previousBox = default;
            // A zoom this far from any real level makes the zoom check fail, forcing an Update.
            _previousZoom = -9999;
        }

        private const float ZoomEpsilon = 0.5f;
        private const double DeadZoneScale = 0.5;

        #region Logger

        private static Microsoft.Extensions.Logging.ILogger Logger => _loggerLazy.Value;

        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void OnRuntimeInitializeOnLoadMethod()
        {
            if(_loggerLazy.IsValueCreated)
                _loggerLazy = new Lazy<Microsoft.Extensions.Logging.ILogger>(ZLog.GetLogger<NetworkFeatureCollectionRequester>);
        }

        private static Lazy<Microsoft.Extensions.Logging.ILogger> _loggerLazy = new(ZLog.GetLogger<NetworkFeatureCollectionRequester>);

        #endregion
    }
}

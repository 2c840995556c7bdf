/*
 * Adapts an OnlineMaps map and its tileset control to the AbsorberMap base class, forwarding
 * position, corner, zoom and coordinate queries to them. Awake registers the controller with
 * ActiveMap and sizes the map from the application settings. It also hooks RecenterMap to mesh and
 * map updates and marks the map as loaded half a second later. SetDimensions turns the requested
 * scene dimensions into a tileset scene size and a pixel width and height scaled by the quality
 * offset. RecenterMap then places the map root and anchor against the base board height and
 * mapBounds. Elevation and texture services are switched at runtime, and smooth moves run a
 * per-frame animation loop under a cancellation source with a 20 second limit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.Maps;
using _Absorber.Core.Maps.Absorber;
using _Absorber.Core.Maps.Locations;
using _Absorber.Core.Services.Abstract;
using _Absorber.Core.Services.Definition;
using _Absorber.Infrastructure.Maps.ActiveMap;
using _Absorber.Infrastructure.Maps.Extensions;
using _Absorber.Infrastructure.Maps.OnlineMaps.Extern;
using _Absorber.Infrastructure.Maps.Services;
using _Absorber.Infrastructure.Maps.Utility;
using _Absorber.Infrastructure.Managers.ApplicationSettings;
using Cysharp.Threading.Tasks;
using Doozy.Runtime.Signals;
using Microsoft.Extensions.Logging;
using Microsoft.Maps.Unity;
using Sirenix.Serialization;
using UnityEngine;

namespace _Absorber.App.Map.OnlineMaps
{
    [AbsLog]
    public partial class AbsorberOnlineMapsController : AbsorberMap
    {
        /// <summary>
        /// Map component whose position, zoom, size and map type the other members read and write.
        /// </summary>
        [SerializeField]
        global::OnlineMaps                 onlineMap;
        /// <summary>
        /// Converts between lng/lat and world positions. It also holds the scene size that
        /// SetDimensions writes and RecenterMap reads.
        /// </summary>
        [SerializeField]
        OnlineMapsTileSetControl           tilesetControl;
        /// <summary>
        /// Base board visuals, resized to _mapDim on every RecenterMap.
        /// </summary>
        [SerializeField]
        Utility.OnlineMapsBaseboardVisuals visualsControl;
        /// <summary>
        /// Anchor moved by RecenterMap to mirror the map root's offset.
        /// </summary>
        [SerializeField]
        Transform                          mapCenterOffset;
        public override float ElevationScale { get; set; } = 1f;

        /// <summary>
        /// A single provider shared by every texture service. Its id equals MercatorId, so map type
        /// ids take the form "custom_provider.&lt;ServiceName&gt;".
        /// </summary>
        readonly OnlineMapsProvider                                                                  _customMercatorProvider = new("custom_provider", "Custom Providers", false);
        /// <summary>
        /// Texture services already appended to the shared provider. A service found here is
        /// switched to or away from, and is not appended again.
        /// </summary>
        readonly Dictionary<TextureTileService, OnlineMapsProvider.MapType>                          _mapTypeLookup          = new();
        /// <summary>
        /// Last requested dimensions in scene units. Awake overwrites this with the maximum
        /// dimensions from settings.
        /// </summary>
        Vector2                                                                                      _mapDim                 = Vector2.one;
        /// <summary>
        /// Exponent of MapResolutionRatio. It is also subtracted from the zoom in
        /// GetMapScalingRatio.
        /// </summary>
        [OdinSerialize]
        int                                                                                          _qualityOffset          = 1;
        /// <summary>
        /// Base board height. It is stored by the LocalMapBaseHeight setter, returned by
        /// GetBaseBoardHeight, and used for vertical placement in RecenterMap.
        /// </summary>
        [OdinSerialize]
        float                                                                                        _localMapBaseHeight     = 0.125f;
        /// <summary>
        /// Animation curves selected by curveIndex. An index outside the list gives the calculator
        /// a null curve.
        /// </summary>
        [SerializeField]
        List<AnimationCurve>                                                                         _customCurves;
        /// <summary>
        /// Found on this object in Awake. UpdateElevationTileLayerService replaces it with a
        /// provider elevation manager.
        /// </summary>
        OnlineMapsElevationManagerBase _elevationManager;
        bool                           _isLoaded;
        /// <summary>
        /// One source per smooth move. Each new request cancels and disposes the previous one.
        /// </summary>
        CancellationTokenSource? _animationCts;
        /// <summary>
        /// Frame countdown for resuming elevation tile updates. Positive values count down, zero
        /// triggers the resume, and -1 means idle.
        /// </summary>
        int                      _pauseCounter;
        /// <summary>
        /// Non-null while a bow animation runs. Cancelling sets it to null, which also ends the
        /// animation loop.
        /// </summary>
        MapAnimationCalculator? _animationCalculator;

        /// <summary>
        /// Both load properties report the same flag, which SetLoadState sets.
        /// </summary>
        public override bool IsMapFullyLoaded => _isLoaded;
        public override bool HasMapLoaded     => _isLoaded;
        public override bool IsMapEllipsoid
        {
            get => true;
            protected set { }
        }
        public override float LocalMapBaseHeight
        {
            get => 0f;
            set
            {
                _localMapBaseHeight = value;
                RecenterMap();
            }
        }
        /// <summary>
        /// Recomputed on each read from the map's current height and scale.
        /// </summary>
        public override double ElevationBaseline => CalcElevationBaseline();
        /// <summary>
        /// Two to the power of the quality offset, e.g. an offset of 1 gives 2 and an offset of 2
        /// gives 4.
        /// </summary>
        int                    MapResolutionRatio => 1 << _qualityOffset;
        #region Unity Lifecycle

        /// <summary>
        /// base.Awake runs first. The elevation manager is then fetched before the update handler
        /// below can inspect it.
        /// </summary>
        public override void Awake()
        {
            base.Awake();
            _elevationManager = GetComponent<OnlineMapsElevationManagerBase>();
            ActiveMap.Setup(this);

            // Only dynamic-mesh controls expose OnUpdateMeshAfter, so recentering after a mesh
            // rebuild happens only with that kind of control.
            if (onlineMap.control is OnlineMapsControlBaseDynamicMesh control)
                control.OnUpdateMeshAfter += RecenterMap;

            // Starts at the maximum dimensions, which default to 2 when settings are missing.
            SetDimensions(GetMaxMapDimensions());

            // Fire-and-forget. The delay is cancelled if the object is destroyed.
            SetLoadState().Forget();

            // On each map update, listeners are notified and the map is recentered. With a
            // provider elevation manager, the idle-frame countdown for LateUpdate is also
            // restarted.
            onlineMap.OnMapUpdated += () =>
                                      {
                                          OnMapUpdated?.Invoke();
                                          RecenterMap();

                                          if (_elevationManager is not OnlineMapsProviderElevationManager)
                                              return;

                                          _pauseCounter = IdleFramesForElevation;
                                      };
        }

        /// <summary>
        /// A moved, rotated or scaled transform is reported as a map update. Resetting hasChanged
        /// makes each change fire only once.
        /// </summary>
        public void LateUpdate()
        {
            if (this.transform.hasChanged)
            {
                OnMapUpdated?.Invoke();
                this.transform.hasChanged = false;
            }
            
            // Trace: a map update sets 10, the next 10 frames count down to 0 and return, and the
            // 11th frame finds 0. That frame resumes tile updates and drops to -1, so later frames
            // return at the next check until another update.
            if (_pauseCounter > 0)
            {
                _pauseCounter--;
                return;
            }

            if (_pauseCounter != 0)
                return;

            // Without a provider elevation manager the counter stays at 0, and this check repeats
            // every frame.
            var elevationManager = _elevationManager as OnlineMapsProviderElevationManager;
            if (elevationManager is not null)
            {
                _pauseCounter--;
                elevationManager.PauseTileUpdates = false;
            }
        }
        #endregion

        #region AbsorberMap (public)

        /// <summary>
        /// Redraws, then reapplies the map placement computed by RecenterMap.
        /// </summary>
        public void Redraw()
        {
            onlineMap.Redraw();
            RecenterMap();
        }

        public override Location GetMapCenterLatLong()
        {
            // OnlineMaps returns longitude first; the values are swapped into Location's fields.
            onlineMap.GetPosition(out var lng, out var lat);

            return new Location
                   {
                       Latitude  = lat,
                       Longitude = lng
                   };
        }

        #region Map Service Updates [Debug Only]

        /// <summary>
        /// Turning a service off destroys the manager only when it is the provider manager holding
        /// that service. Turning it on replaces any other manager with a new provider manager,
        /// unless this service is already installed.
        /// </summary>
        public override void UpdateElevationTileLayerService(IService<ElevationLayerDefinition> elevationService,
                                                             bool                               state)
        {
            Logger.Trace(this, $"Got {nameof(UpdateElevationTileLayerService)} {elevationService.Definition.ServiceName} with state {state}");

            if (elevationService is not ElevationTileService elevationTileService)
                return;

            var providerManager = _elevationManager as OnlineMapsProviderElevationManager;
            var elevationReset  = providerManager != null
                                  && providerManager.ContainsTileService(elevationTileService);

            if (!state)
            {
                if (!elevationReset)
                {
                    return;
                }

                // Unity's Destroy removes the component at the end of the frame, not at once.
                Destroy(providerManager);

                return;
            }

            if (elevationReset)
                return;

            // The old manager is removed at once, before the replacement is added.
            if (_elevationManager != null)
                DestroyImmediate(_elevationManager);

            var elevationManager = onlineMap.gameObject.AddComponent<OnlineMapsProviderElevationManager>();
            elevationManager.zoomOffset = 2;
            
            _elevationManager = elevationManager;

            elevationManager.SetElevationTileService(elevationTileService);
            // Zoom range is 1 to just under 21 on both ends.
            elevationManager.zoomRange = new OnlineMapsRange(1, 20.999f, 1, 20.999f);
            // Overrides the earlier value of 2 with the definition's offset. A null offset falls
            // back to 2.
            elevationManager.zoomOffset = elevationTileService.Definition.ZoomOffset ?? 2;
        }

        /// <summary>
        /// A known service is activated or deactivated. An unknown one is appended to the shared
        /// provider, recorded in the lookup, and activated only when state is true.
        /// </summary>
        public override void UpdateTextureTileLayerService(IService<TextureLayerDefinition> textureService,
                                                           bool                             state = true)
        {
            if (textureService is not TextureTileService newTextureService) 
                return;
            string serviceName = newTextureService.Definition.ServiceName;

            if (_mapTypeLookup.TryGetValue(newTextureService, out var mapType))
            {
                // Enabling a service whose type is not active switches to its
                // "custom_provider.<name>" id.
                if (state && onlineMap.activeType != mapType)
                {
                    Logger.Trace(this, $"Got {nameof(UpdateTextureTileLayerService)} {textureService.Definition.ServiceName} with state {state}");
                    onlineMap.mapType = MercatorId + "." + serviceName;
                }
                else if (onlineMap.activeType == mapType && !state)
                {
                    Logger.Trace(this, $"Got {nameof(UpdateTextureTileLayerService)} {textureService.Definition.ServiceName} with state {state}");
                    // Disabling the active service switches the map to the type id custom.custom.
                    onlineMap.mapType = "custom.custom";
                }
                else
                {
                    // Nothing to change: the service is already active and being enabled, or
                    // another type is active during a disable.
                    return;
                }

                // Reapplies the current dimensions after the type change, which resizes and
                // recenters the map.
                SetDimensions(_mapDim);
            }
            else
            {
                Logger.Trace(this, $"Adding TextureTileLayerService {textureService.Definition.ServiceName} with state {state}");
                var customMapType = new OnlineMapsServiceMapType(serviceName, newTextureService);

                _customMercatorProvider.AppendTypes(customMapType);
                OnlineMapsProvider.AddProvider(_customMercatorProvider);
                // TryAdd keeps any existing entry for the service.
                _mapTypeLookup.TryAdd(newTextureService, customMapType);

                if (state)
                    onlineMap.mapType = MercatorId + "." + serviceName;
            }
        }
        #endregion

        #region Map View Manipulation

        public override void SetMapDetailLevel(float detailLevel)
        {
            // Rounds to the nearest integer, e.g. 1.6 gives 2, so MapResolutionRatio becomes 4.
            // The current dimensions are then reapplied.
            _qualityOffset =  Mathf.RoundToInt(detailLevel);
            SetDimensions(GetMapDimensions());
        }

        public override float GetMapDetail() => _qualityOffset;

        /// <summary>
        /// Returns the Earth's equatorial circumference in meters times cos(latitude), divided by
        /// 2^(zoom - quality offset) times the map's x scale. For example, zoom 10, offset 1, scale
        /// 1 and latitude 0 give 40075016.69 / 512 ≈ 78271.5.
        /// </summary>
        public override float GetMapScalingRatio()
        {
            var ratio          = onlineMap.transform.localScale.x;
            var halfZoomArc   = Math.Pow(2, onlineMap.floatZoom - _qualityOffset)    * ratio;
            
            GetPosition(out var lng, out var lat);
            var pos = new Microsoft.Geospatial.LatLon(lat, lng);
            var uScale = Math.Cos(pos.LatitudeInRadians);

            return (float)(40_075_016.68557849d * uScale / halfZoomArc);
        }

        /// <summary>
        /// x is read as longitude and y as latitude, using the shared static elevation lookup.
        /// </summary>
        public override float GetSeaLevelOffsetAtLocation(Vector2 lngLat) => OnlineMapsElevationManagerBase.GetUnscaledElevation(lngLat.x, lngLat.y);

        public override Vector3 GetMapCenterWorldPoint()
        {
            GetPosition(out var lng, out var lat);
            return tilesetControl.GetWorldPosition(lng, lat);
        }

        public override void GetMapCorners(out double westLon, out double eastLon, out double northLat, out double southLat)
        {
            // Reorders the OnlineMaps output order (west, north, east, south) into this method's
            // signature.
            onlineMap.GetCorners(out westLon, out northLat, out eastLon, out southLat);
        }

        public override float GetBaseBoardHeight() => _localMapBaseHeight;

        /// <summary>
        /// Falls back to 20 when no zoom range is set; GetMinZoom falls back to 5.
        /// </summary>
        public override float GetMaxZoom() => onlineMap.zoomRange?.max ?? 20;

        public override float GetMinZoom() => onlineMap.zoomRange?.min ?? 5f;

        #region Dimensions

        public override Vector2 GetMapDimensions() => _mapDim;

        /// <summary>
        /// Example: dimensions (1.5, 1) with offset 1 give a ratio of 2, so xscale is ceil(3) = 3
        /// and yscale is ceil(2) = 2. The max is 3, which gives a sceneSize of (1.5, 1.5) and a
        /// pixel width and height of 768.
        /// </summary>
        public override void SetDimensions(Vector2 newDimensions)
        {
            _mapDim = newDimensions;

            // differing xy sizes don't currently get handled well
            //  so we'll set the size to the larger of the two and then
            // scale that up/down accordingly
            var xscale = MapDimToScaleMult(newDimensions.x);
            var yscale = MapDimToScaleMult(newDimensions.y);
            var max    = Mathf.Max(xscale, yscale);
            
            tilesetControl.sizeInScene        = new Vector2(max, max) / MapResolutionRatio;
            tilesetControl.elevationResolution = ElevationMapRes;

            var width = onlineMap.width;
            onlineMap.width  = max * MinMapRes;
            onlineMap.height = max * MinMapRes;
            // Corners are recalculated only when the pixel size actually changed.
            if (width != onlineMap.width)
                onlineMap.UpdateCorners();

            RecenterMap();
            // Flags the map to be redrawn with the new size.
            onlineMap.needRedraw = true;
        }

        public override Vector2 GetMaxMapDimensions() => Vector2.one * (ApplicationSettingsManager.Instance.Settings?.MapSettings?.MapMaxDim ?? 2f);

        public override Vector2 GetMinMapDimensions()
        {
            var min = ApplicationSettingsManager.Instance.Settings?.MapSettings?.MapMinDim ?? .8f;
            // A missing or zero minimum falls back to 0.8.
            return Vector2.one * (Mathf.Approximately(min, 0f) ? .8f : min);
        }
        #endregion

        #region Coordinate Calcs

        public override Vector2 GetTopLeftCoordinates()
        {
            onlineMap.GetTopLeftPosition(out var lng, out var lat);
            return new Vector2((float)lng, (float)lat);
        }

        public override Vector3 GetWorldPositionWithElevation(Vector2 lnglat) => tilesetControl.GetWorldPositionWithElevation(lnglat.x, lnglat.y);

        public override void SetPosition(double lng, double lat) => onlineMap.SetPosition(lng, lat);

        public override Vector2 GetPosition()
        {
            GetPosition(out var lng, out var lat);
            return new Vector2((float)lng, (float)lat);
        }

        public override void GetPosition(out double lng, out double lat) => onlineMap.GetPosition(out lng, out lat);
        #endregion

        public override Vector3 LocationToWorldPoint(Location loc) =>
            tilesetControl.GetWorldPositionWithElevation(loc.Longitude, loc.Latitude, loc.Altitude);

        public override Vector2 GetBottomRightCoordinates()
        {
            onlineMap.GetBottomRightPosition(out var lng, out var lat);
            return new Vector2((float)lng, (float)lat);
        }

        public override Vector2 GetCoordsByWorldPosition(Vector3 position) => tilesetControl.GetCoordsByWorldPosition(position);

        public override Vector4 GetCoordsByWorldPositionWithAlt(Vector3 position) //Coordinates- x lng, y lat, z alt, w AMSL
        {
            var altLngLat = new Vector4();
            var pos       = GetCoordsByWorldPosition(position);

            var upperLeft    = GetTopLeftCoordinates();
            var bottomRight  = GetBottomRightCoordinates();
            // The elevation Y scale is computed over the currently visible corner box.
            var bestElevationYScale = GetBestElevationYScale(upperLeft.x, upperLeft.y, bottomRight.x, bottomRight.y);
            var height       = GetWorldPositionWithElevation(pos).y;

            altLngLat.x = pos.x;
            altLngLat.y = pos.y;
            // z is the point's height above the terrain surface under it, converted by the
            // elevation Y scale. w adds the sea level offset at that location.
            altLngLat.z = (position.y - height) / bestElevationYScale;
            altLngLat.w = GetSeaLevelOffsetAtLocation(pos) + altLngLat.z;

            return altLngLat;
        }

        public override void GetCoordsByWorldPosition(Vector3 position, out double lng, out double lat)
        {
            tilesetControl.GetCoordsByWorldPosition(position, out lng, out lat);
        }

        public override float GetBestElevationYScale(double tlx, double tly, double brx, double bry) =>
            OnlineMapsElevationManagerBase.GetBestElevationYScale(tlx, tly, brx, bry);
        #endregion
        #region Camera Zoom

        public override void SetZoomLevel(float zoom)
        {
            // Clamps to the zoom range. The signal carries the clamped value.
            zoom                  = Mathf.Clamp(zoom, GetMinZoom(), GetMaxZoom());
            onlineMap.floatZoom   = zoom;
            Signal.Send(StreamId.DataStream.MapZoom, zoom, "CurrentZoom");
        }

        public override float GetZoomLevel() => onlineMap.floatZoom;
        #endregion

        #region Animations

        /// <summary>
        /// Each call cancels and disposes the previous source, then links a new one to object
        /// destruction and the caller's token. The move is cut off after SmoothMoveTimeoutMs, and
        /// any cancellation clears IsMapAnimating through the registration.
        /// </summary>
        public override UniTask SetMapStateSmooth(double lat, double lng, float zoom, float timescale = 1, int curveIndex = 0, CancellationToken token = default)
        {
            _animationCts?.Cancel();
            _animationCts?.Dispose();
            _animationCts = CancellationTokenSource.CreateLinkedTokenSource(destroyCancellationToken, token);
            _animationCts.CancelAfter(SmoothMoveTimeoutMs);

            _animationCts.Token.Register(()=>IsMapAnimating = false);
            return AnimateMapWithBow(lat, lng, zoom, timescale, _animationCts.Token, curveIndex);
        }

        public override void CancelMapStateSmooth()
        {
            // Clearing the calculator also makes the animation loop's condition treat the
            // animation as finished.
            _animationCts?.Cancel();
            IsMapAnimating     = false;
            _animationCalculator = null;
        }
        
        // async/await because the animation calculator already does
        // most of the heavy lifting, like determining the bow shape, and calling
        // it in a non-blocking manner. I just need the same behavior with the
        // bow animation as I have with the position move.
        async UniTask AnimateMapWithBow(double lat, double lng, float zoom, float timescale = 1, CancellationToken token = default, int curveIndex = -1)
        {
            // Retarget path: only the new lat/lng reaches the running calculator. This call's
            // zoom, timescale and curve are not applied.
            if (_animationCalculator != null && IsMapAnimating)
            {
                _animationCalculator.UpdateAnimationEnd(new Microsoft.Geospatial.LatLon(lat, lng), null);
                return;
            }

            IsMapAnimating = true;
            _animationCalculator = new MapAnimationCalculator();
            if (curveIndex >= 0 && curveIndex < _customCurves.Count)
            {
                _animationCalculator.SetCurve(_customCurves[curveIndex]);
            }
            else
            {
                _animationCalculator.SetCurve(null);
            }
            _animationCalculator.Initialize(this,
                                            new MapAnimationCalculator.MapEndScene(lat, lng, zoom),
                                            timescale,
                                            MapSceneAnimationKind.Bow);

            // The loop ends when the calculator reports finished, the calculator becomes null
            // through a cancel, or the token is cancelled.
            while (!(_animationCalculator?.IsFinished ?? true) && !token.IsCancellationRequested)
            {
                // Waits for the next EarlyUpdate. Cancellation is suppressed instead of thrown, so
                // it is checked right after.
                await UniTask.NextFrame(PlayerLoopTiming.EarlyUpdate, token).SuppressCancellationThrow();
                if (token.IsCancellationRequested)
                    return;

                var zoomLevel = 0f;
                var position  = default(Microsoft.Geospatial.LatLon);
                // The calculator writes this frame's zoom and position. Zoom goes through
                // SetZoomLevel, so it is clamped and signalled.
                _animationCalculator.UpdateAnimation(ref zoomLevel, ref position);
                SetZoomLevel(zoomLevel);
                SetPosition(position.LongitudeInDegrees, position.LatitudeInDegrees);
            }

            // The cancelled path returns above without this reset; there, the token registration
            // clears IsMapAnimating.
            IsMapAnimating     = false;
            _animationCalculator = null;
        }

        /// <summary>
        /// Marks the map loaded after 0.5 seconds, or never if the object is destroyed first.
        /// </summary>
        async UniTaskVoid SetLoadState()
        {
            await UniTask.WaitForSeconds(.5f, cancellationToken: destroyCancellationToken);
            _isLoaded = true;
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// The map root is shifted by half its scene size and turned 180° around Y. Example: base
        /// 0.125 with a bounds center y of 0.05 and a size y of 0.1 gives a bottom edge of 0. The
        /// root then sits at 0.125 and the anchor at -0.125.
        /// </summary>
        void RecenterMap()
        {
            var offset = tilesetControl.sizeInScene / 2;

            // Bottom edge of mapBounds in its local y.
            var collisionCenterOffset = mapBounds.center.y - (mapBounds.size.y / 2);
            // remove the collider offset to figure out where the root of the map (when restricted to the base board) should be
            var mapHeight             = _localMapBaseHeight - collisionCenterOffset;

            onlineMap.transform.SetLocalPositionAndRotation(new Vector3(-offset.x, mapHeight, offset.y),
                                                            Quaternion.Euler(0f, 180f, 0f));


            // move the anchor point by half a map size so that the buttons end in the correct locations
            mapCenterOffset.localPosition = new Vector3(-offset.x, collisionCenterOffset - _localMapBaseHeight, offset.y);

            // The board is sized from _mapDim, not from the ratio-scaled scene size.
            visualsControl.UpdateMapSize(_mapDim);
        }

        /// <summary>
        /// Local height times the scaling ratio, negated. For example, y = 0.125 at a ratio of
        /// 78271.5 gives about -9783.9.
        /// </summary>
        double CalcElevationBaseline() => -onlineMap.transform.localPosition.y    * GetMapScalingRatio();

        /// <summary>
        /// Returns the first search match, or a default Location when none is found.
        /// </summary>
        async UniTask<Location> GetLocationFromAddressOffline(string address)
        {
            var locList = await AbsorberMapExtensions.SearchForAddressLocationOffline(address, CancellationToken.None);

            if (locList.Count > 0)
                return locList[0];

            return new Location();
        }

        /// <summary>
        /// Rounds up, e.g. 0.8 at a ratio of 2 gives ceil(1.6) = 2.
        /// </summary>
        int MapDimToScaleMult(float dimIn)
        {
            return Mathf.CeilToInt(dimIn * MapResolutionRatio);
        }
        #endregion

        #region Editor
        /// <summary>
        /// Runs only in the editor while not playing. mapBounds gets flat, zero-height dimensions
        /// centered on the map root raised by the base height.
        /// </summary>
        public void OnValidate()
        {
            if (Application.isPlaying)
                return;

            if (onlineMap == null)
                return;

            var pos = onlineMap.transform.localPosition;
            pos.y += _localMapBaseHeight;

            var dims = GetMapDimensions();
            var size = new Vector3(dims.x, 0, dims.y);
            // Update the bounds of the element so that the node gizmos show the correct area

            mapBounds.size   = size;
            mapBounds.center = pos;
        }

        public void OnDrawGizmosSelected()
        {
            // Draw a different colored outline around the map edges
            Gizmos.color = Color.blue;

            var pos = transform.position;
            // The box spans from the transform's y up to y plus the base height.
            pos.y += _localMapBaseHeight / 2f;
            var dims = GetMapDimensions();
            var size = new Vector3(dims.x, _localMapBaseHeight, dims.y);

            Gizmos.DrawWireCube(pos, size);

            Gizmos.color = Color.green;

            // Small green marker at the map's current center in world space.
            Gizmos.DrawWireSphere(GetMapCenterWorldPoint(), .01f);
        }
        #endregion
        #endregion

        #region Constants

        /// <summary>
        /// Must equal the id given to _customMercatorProvider, since map type ids are built from
        /// it.
        /// </summary>
        const string MercatorId               = "custom_provider";
        /// <summary>
        /// Pixels per scale step; the map's pixel width and height are this times the largest
        /// scale.
        /// </summary>
        const int    MinMapRes                = 256;
        const int    ElevationMapRes          = 32;
        /// <summary>
        /// Frames to wait after a map update before elevation tile updates resume.
        /// </summary>
        const int    IdleFramesForElevation   = 10;
        const int    SmoothMoveTimeoutMs      = 20000; // 20s timeout for cancelable move

        #endregion
    }
}

/*
 * Runs a networked two-point measuring tape. On spawn, the server builds a start pin and an end
 * pin near the map centre, waits for an attached asset to serve as the start, or waits for two
 * locatables found by guid. It then publishes both through network variables so every peer
 * resolves the same pair. Once both are resolved and fully built, each peer wires the distance
 * display and line visual to them and subscribes to grab, hover and despawn events on both pins.
 * Grab state travels through a server RPC into a network variable, and despawning either pin
 * despawns the tool, after which the server destroys the pins it created.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using _Absorber.Core.AbsorberApp;
using _Absorber.Core.Events;
using _Absorber.Core.Events.Absorber;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.Maps.Locatable;
using _Absorber.Core.Maps.Locations;
using _Absorber.Core.Network.MapLocatable;
using _Absorber.Core.Network.Primatives;
using _Absorber.Core.Services.Camera;
using _Absorber.Core.Singleton;
using _Absorber.Core.Testing;
using _Absorber.Infrastructure.Managers.Absorber;
using _Absorber.Infrastructure.Managers.Device;
using _Absorber.Infrastructure.Managers.MapLocatables;
using _Absorber.Infrastructure.Managers.MapLocatables.Factory.Abstract;
using _Absorber.Infrastructure.Managers.MapLocatables.Locatable;
using _Absorber.Infrastructure.Managers.MapLocatables.Match;
using _Absorber.Infrastructure.Managers.MapLocatables.Service;
using _Absorber.Infrastructure.Managers.Network.Tools;
using _Absorber.Infrastructure.Maps.ActiveMap;
using _Absorber.Infrastructure.Maps.Extensions;
using _Absorber.Infrastructure.Visual;
using Cysharp.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Unity.Netcode;
using Microsoft.Extensions.Logging;
using ZLogger;
using _Absorber.App.Tools.Visuals;
using UnityEngine;
using EventType = _Absorber.Core.Events.EventType;
using ILogger = Microsoft.Extensions.Logging.ILogger;

namespace _Absorber.App.Tools
{
    /// <summary>
    /// A tool that the user can place on the map indicating measuring points.
    /// </summary>
    [AbsLog]
    public class PointToPointMeasuringTool : AbsorberTool, IMeasuringTape
    {
        /// <summary>
        /// Blueprint for the start pin, built through the device factory when no asset is attached.
        /// </summary>
        [SerializeField]
        private MapLocatableFactoryBlueprint measuringStartBlueprint;

        /// <summary>
        /// Blueprint for the end pin; when it is null, GenerateLocatables falls back to the start
        /// blueprint, so both pins are identical.
        /// </summary>
        [SerializeField]
        private MapLocatableFactoryBlueprint measuringEndBlueprint;

        /// <summary>
        /// Distance added toward the map centre after an out-of-bounds relocation point is clamped
        /// onto the map's bounding collider.
        /// </summary>
        [SerializeField]
        private float outOfMapSpawnOffset;

        /// <summary>
        /// Update shows this object only while its position lies inside the active map bounds, and
        /// leaves it as is while the tape is grabbed.
        /// </summary>
        [SerializeField] private GameObject tooltipMidpoint;

        /// <summary>
        /// Horizontal distance, along the direction to the other pin, by which CenterToPin shifts
        /// the display away from the grabbed pin.
        /// </summary>
        [SerializeField] private float displayPadding = 0.05f;
        /// <summary>
        /// Added to both Altitude and RelativeAltitude of every spawned pin location.
        /// </summary>
        [SerializeField] private float altitudeSpawnOffset = 10;
        /// <summary>
        /// Base vertical offset of the display above the grabbed pin, before any terrain lift.
        /// </summary>
        [SerializeField] private float yOffset = 0.05f;
        /// <summary>
        /// Distance from the start pin, measured horizontally toward the map centre, at which the
        /// end pin is placed.
        /// </summary>
        [SerializeField] private float spawnXOffset = 0.05f;

        private MeasuringTapeDisplay _measuredDistanceDisplay;
        private DepthMeasuringLine _lineVisuals;

        /// <summary>
        /// Index 0 is the start pin or the attached asset, and index 1 is the end pin. Most methods
        /// index both directly, so they expect two entries once setup is done. The server fills the
        /// list in GenerateLocatables, FindAssetByGuid or FindTapes, while clients fill it from the
        /// resolved network references.
        /// </summary>
        private List<UniversalMapLocatable> _mapLocatables = new();
        public List<UniversalMapLocatable> MapLocatables => _mapLocatables;

        /// <summary>
        /// Written only by the server, these references let clients locate the same two pin
        /// objects.
        /// </summary>
        private NetworkVariable<NetworkObjectReference> _target1 = new();
        private NetworkVariable<NetworkObjectReference> _target2 = new();
        /// <summary>
        /// SetAssetTapeGuid replaces this with a variable whose initial value is true, before the
        /// tool spawns.
        /// </summary>
        private NetworkVariable<bool> _isAssetAttached = new();
        private NetworkVariable<bool> _isGrabbed = new();
        /// <summary>
        /// Cancels the running CenterToPin loop; a new source is created on each grab start.
        /// </summary>
        private CancellationTokenSource _grabbedCts = new();

        private const float TimeoutDuration = 3f;
        /// <summary>
        /// Network time in seconds at which the tooltip should hide; zero means no hide is pending.
        /// </summary>
        private double _timeoutTime;

        // If the tape has been set up by a file
        private bool _loadFromDisk;

        /// <summary>
        /// Prevents the unsubscribe and cleanup work in OnNetworkDespawn from running twice.
        /// </summary>
        private bool _isDespawning;
        /// <summary>
        /// When set, Update rotates the start model toward the end pin even when an asset is
        /// attached.
        /// </summary>
        private bool _isFullMeasuringTape;

        /// <summary>
        /// Setup runs as a fire-and-forget task bound to despawnCancellationToken, so a despawn
        /// stops it at its next await.
        /// </summary>
        public override void OnNetworkSpawn()
        {
            base.OnNetworkSpawn();
            _isDespawning = false;

            _isGrabbed.OnValueChanged += OnGrabbedChange;
            SetupTool(despawnCancellationToken).Forget();
        }

        private void OnGrabbedChange(bool prev, bool curr)
        {
            OnGrabChangeAsync(curr).Forget();
        }

        private async UniTaskVoid OnGrabChangeAsync(bool state)
        {
            // Applies the new grab state four Update frames later, and only if despawn has not
            // been requested by then.
            await UniTask.DelayFrame(4, PlayerLoopTiming.Update, despawnCancellationToken);

            if (despawnCancellationToken.IsCancellationRequested)
                return;

            _measuredDistanceDisplay.IsGrabbed = state;
            // Headless builds skip the line renderer and update only the display.
            if (!PlatformUtils.IsRunningHeadless)
            {
                _lineVisuals.SetRendering(state);
            }
        }

        /// <summary>
        /// Server branch: obtain the two pins, publish their references, and start syncing colour.
        /// Every peer then waits for both references to resolve, waits until both pins are fully
        /// built, and finally connects the display, the line and the event handlers.
        /// </summary>
        private async UniTask SetupTool(CancellationToken cancelToken)
        {
            if (IsServer)
            {
                if (_loadFromDisk)
                {
                    // FindTapes fills exactly two entries when loading from disk, so the server
                    // simply waits for them.
                    await UniTask.WaitUntil(() => _mapLocatables.Count == 2, PlayerLoopTiming.Update, cancelToken);
                }
                else
                {
                    await GenerateLocatables(cancelToken);
                }

                // GenerateLocatables returns early on cancellation with fewer than two pins, so
                // indexing must not happen afterwards.
                if (cancelToken.IsCancellationRequested)
                    return;

                _target1.Value = _mapLocatables[0].GetComponent<NetworkObject>();
                _target2.Value = _mapLocatables[1].GetComponent<NetworkObject>();

                // Any later property change on the start pin is copied to the end pin; the direct
                // call syncs the colour immediately.
                _mapLocatables[0].LocatableProperties.OnPropertiesUpdated += OnMainLocatableColorUpdated;
                OnMainLocatableColorUpdated();
            }

            // Resolve target location at runtime only
            NetworkObject targetOneObject = null;
            NetworkObject targetTwoObject = null;

            // Polls once per frame until both references resolve to local NetworkObjects, which on
            // clients may take several frames after spawn.
            while (!cancelToken.IsCancellationRequested)
            {
                if (_target1.Value.TryGet(out targetOneObject))
                {
                    if (_target2.Value.TryGet(out targetTwoObject))
                        break;
                }

                await UniTask.NextFrame(cancelToken);
            }

            // Add the component that the NetworkObject does not have reference of
            if (IsClient && !IsServer)
            {
                // The server already holds the list; clients rebuild it in the same start, end
                // order from the resolved objects.
                _mapLocatables.Add(targetOneObject.GetComponent<UniversalMapLocatable>());
                _mapLocatables.Add(targetTwoObject.GetComponent<UniversalMapLocatable>());
            }

            _measuredDistanceDisplay = GetComponentInChildren<MeasuringTapeDisplay>();

            // RenderModel and RenderContainer are read next, so both pins must be fully built
            // first.
            await UniTask.WaitUntil(() => _mapLocatables[0].IsFullyBuilt && _mapLocatables[1].IsFullyBuilt,
                PlayerLoopTiming.Update, cancelToken);

            _lineVisuals = GetComponentInChildren<DepthMeasuringLine>();

            _measuredDistanceDisplay.Target1 = _mapLocatables[0];
            _measuredDistanceDisplay.Target2 = _mapLocatables[1];

            // The line runs from the end pin's container to the start model's top anchor, or to
            // the start container when there is no model.
            _lineVisuals.tapeStart = _mapLocatables[1].RenderContainer.transform;
            var model = _mapLocatables[0].RenderModel;
            _lineVisuals.tapeEnd = model == null ? _mapLocatables[0].RenderContainer.transform : model.TopAnchorPoint;

            // Shifts the distance origin to the model's top anchor. For example, a top anchor at
            // local y 0.2 raises target1Offset from 0 to 0.2.
            if (model != null)
            {
                var lengthBetweenBasePointAndTopPoint =
                    _mapLocatables[0].baseBlueprint.ModelData.Positions.TopAnchor.LocalPosition.y;
                _measuredDistanceDisplay.target1Offset += lengthBetweenBasePointAndTopPoint;
            }

            // Either pin's grab and hover events drive the tool, and destroying or despawning
            // either pin despawns the whole tool.
            foreach (var each in _mapLocatables)
            {
                each.EventHandler.SubscribeToEvent(EventType.GrabStart, (OnGrabStart));
                each.EventHandler.SubscribeToEvent(EventType.GrabEnd, (OnGrabEnd));
                each.EventHandler.SubscribeToEvent(EventType.OnDestroy, (OnDespawn));
                each.EventHandler.SubscribeToEvent(EventType.OnDespawn, (OnDespawn));
                each.EventHandler.SubscribeToEvent(EventType.OnHoverStart, DisplayMenuOnHover);
                each.EventHandler.SubscribeToEvent(EventType.OnHoverEnd, HideMenuOnHover);
            }

            // Applies the current grab state and forces a first distance reading from both pins'
            // map coordinates.
            _measuredDistanceDisplay.IsGrabbed = _isGrabbed.Value;
            _measuredDistanceDisplay.ForceUpdate(
                _mapLocatables[0].MapCoords, _mapLocatables[1].MapCoords);
        }

        /// <summary>
        /// Copies the start pin's colour to the end pin, ignoring a missing or fully transparent
        /// colour.
        /// </summary>
        private void OnMainLocatableColorUpdated()
        {
            var color = _mapLocatables[0].LocatableProperties.GetValueOfProperty<MapLocatableColorProperty>();

            if (color == null || color.Color == Color.clear) return;

            var colorProperty = new MapLocatableColorProperty()
            {
                Color = color.Color,
            };

            _mapLocatables[1].LocatableProperties.UpdateValueOfProperty(colorProperty);
        }

        /// <summary>
        /// Only a spawned tool reports the grab to the server. When the event carries a Transform,
        /// the previous follow loop is cancelled and a new one tracks the pin that owns that
        /// Transform.
        /// </summary>
        private void OnGrabStart(AbsorberEventData e)
        {
            if (IsSpawned)
            {
                UpdateGrabStatus_ServerRPC(true);
            }

            var transform = e.Data as Transform;
            if (transform == null)
                return;

            _grabbedCts.Cancel();
            _grabbedCts = new CancellationTokenSource();
            CenterToPin(transform.GetComponentInParent<UniversalMapLocatable>(), _grabbedCts.Token).Forget();
        }

        /// <summary>
        /// Reports the release and stops the display from following the pin.
        /// </summary>
        private void OnGrabEnd(AbsorberEventData e)
        {
            if (IsSpawned)
            {
                UpdateGrabStatus_ServerRPC(false);
            }

            _grabbedCts.Cancel();
        }

        /// <summary>
        /// Also reached with null data from DestroyTapeRpc. Only the server despawns the tool, and
        /// that network despawn then runs OnNetworkDespawn on every peer.
        /// </summary>
        private void OnDespawn(AbsorberEventData e)
        {
            if (_mapLocatables[0] != null)
            {
                _mapLocatables[0].LocatableProperties.OnPropertiesUpdated -= OnMainLocatableColorUpdated;
            }

            if (NetworkObject.IsSpawned && IsServer)
            {
                NetworkObject.Despawn();
            }
        }

        /// <summary>
        /// Each frame, keeps the display beside the grabbed pin until the token is cancelled.
        /// Example: if the other pin lies 1 unit along +x and displayPadding is 0.05, the offset is
        /// (0.05, yOffset, 0). If the camera height data places the surface 0.1 above that point,
        /// the gap exceeds 0.01, so 0.125 is added to the offset's y.
        /// </summary>
        private async UniTaskVoid CenterToPin(UniversalMapLocatable locatable, CancellationToken cancelToken)
        {
            if (locatable == null)
                return;

            // With two pins, this picks the one that is not grabbed.
            UniversalMapLocatable otherLocatable = null;
            foreach (var each in MapLocatables)
            {
                if (locatable == each) continue;
                otherLocatable = each;
            }

            var matchPosition = _measuredDistanceDisplay.GetComponent<MatchPosition>();
            while (!cancelToken.IsCancellationRequested)
            {
                var dir = otherLocatable.RenderContainer.transform.position - locatable.RenderContainer.transform.position;
                var offset = dir.normalized * displayPadding;
                offset.y = yOffset;
                var globalOffset = locatable.RenderContainer.transform.position + offset;

                if (CamHeightData.Instance.IsPositionInBox(globalOffset))
                {
                    var altPosition = CamHeightData.Instance.WorldPosToAltPos(globalOffset);
                    float altitude = altPosition.y - globalOffset.y;
            
                    if (altitude > 0.01f)
                    {
                        altitude = altitude + 0.025f;
                        offset.y += altitude;
                    }
                }

                matchPosition.SetTarget(locatable.RenderContainer.transform, offset);
                await UniTask.NextFrame(cancelToken);
            }
        }

        /// <summary>
        /// Server only. Spawns the pins a fixed height above the surface beneath the map centre,
        /// unless an asset is attached.
        /// </summary>
        private async UniTask GenerateLocatables(CancellationToken token)
        {
            var location = ActiveMap.Current.GetMapCenterLatLong();

            location = LocationMapService.Instance.GetSurfaceLocationAtLocation(location);

            location.Altitude += altitudeSpawnOffset;
            location.RelativeAltitude += altitudeSpawnOffset;

            // If no end is given, spawn two of the same thing.
            if (measuringEndBlueprint == null)
                measuringEndBlueprint = measuringStartBlueprint;
            UniversalMapLocatable loc;
            // Without an asset, the start pin is built here. With an asset, this waits for
            // FindAssetByGuid to add it as entry 0, then places the end pin spawnXOffset toward
            // the map centre, at the asset's altitude plus altitudeSpawnOffset.
            if (!_isAssetAttached.Value)
            {
                var worldPosition = DeviceManager.Instance.DeviceFactory.BuildLocatable(measuringStartBlueprint,
                    location, measuringStartBlueprint.name);
                _mapLocatables.Add(worldPosition);
            }
            else
            {
                await UniTask.WaitUntil(() => _mapLocatables.Count == 1, PlayerLoopTiming.Update, token);
  
                var asset = LocationMapService.Instance.MapToWorldPosition(_mapLocatables[0].MapCoords);
                var dirCenter = ActiveMap.Current.transform.position - asset;
                // Zeroing y keeps the direction horizontal, so the normalized step moves only
                // across the map.
                dirCenter.y = 0;
                var tapeStartLocation = asset + Vector3.Normalize(dirCenter) * spawnXOffset;
                location = LocationMapService.Instance.WorldToMapLocation(tapeStartLocation);
                location.Altitude = _mapLocatables[0].MapCoords.Altitude + altitudeSpawnOffset;
                location.RelativeAltitude = _mapLocatables[0].MapCoords.RelativeAltitude + altitudeSpawnOffset;
            }

            // Stops before building the end pin if despawn was requested.
            if (token.IsCancellationRequested)
                return;

            loc = MapLocatableFactory.Instance.BuildLocatable(measuringEndBlueprint, location, measuringEndBlueprint.name);
            _mapLocatables.Add(loc);

            //sync up color on all locatables
            if (!_isAssetAttached.Value)
            {
                // Random hue at full saturation and brightness between 0.3 and 1, applied to both
                // pins. An attached asset keeps its own colour, which reaches the end pin through
                // OnMainLocatableColorUpdated.
                var randomColor = UnityEngine.Random.ColorHSV(0, 1, 1, 1, 0.3f, 1);
                var colorProperty = new MapLocatableColorProperty()
                {
                    Color = randomColor,
                };

                _mapLocatables[0].LocatableProperties.UpdateValueOfProperty(colorProperty);
                _mapLocatables[1].LocatableProperties.UpdateValueOfProperty(colorProperty);
            }
        }

        /// <summary>
        /// Removes every handler added in SetupTool before the base despawn. On the server, the
        /// pins are then destroyed on a later frame.
        /// </summary>
        public override void OnNetworkDespawn()
        {
            if (_isDespawning) return;
            _isDespawning = true;

            foreach (var each in _mapLocatables)
            {
                each.EventHandler.UnsubscribeToEvent(EventType.GrabStart, OnGrabStart);
                each.EventHandler.UnsubscribeToEvent(EventType.GrabEnd, OnGrabEnd);
                each.EventHandler.UnsubscribeToEvent(EventType.OnDestroy, OnDespawn);
                each.EventHandler.UnsubscribeToEvent(EventType.OnDespawn, OnDespawn);
                each.EventHandler.UnsubscribeToEvent(EventType.OnHoverStart, DisplayMenuOnHover);
                each.EventHandler.UnsubscribeToEvent(EventType.OnHoverEnd, HideMenuOnHover);
            }

            base.OnNetworkDespawn();

            if (NetworkManager.Singleton.IsServer)
            {
                CleanMapLocatables(_isAssetAttached.Value).Forget();
            }
        }

        private async UniTaskVoid CleanMapLocatables(bool isAssetAttached)
        {
            //NOTE: If, for whatever reason, the object is not cleaned up properly, it will likely
            // Try to spawn back in a second.  If this happens, it often spawns back in with
            // network id 0.

            // If we don't wait till the next frame it doesn't work correctly
            await UniTask.NextFrame(PlayerLoopTiming.Initialization);

            // Returns without cleaning when no map locatable manager instance exists.
            if (MapLocatableManager.Instance == null) return;

            // An attached asset is entry 0 and must survive, so only the end pin is destroyed.
            if (isAssetAttached)
            {
                CleanMapLocatable(_mapLocatables[1]);
            }
            else
            {
                foreach (var locatable in _mapLocatables.Where(locatable => locatable != null))
                {
                    CleanMapLocatable(locatable);
                }
            }

            // Emptied so later calls such as Update and GetTapeGuids see no pins.
            _mapLocatables.Clear();
        }

        /// <summary>
        /// Pins that are no longer spawned are logged and skipped; spawned ones are handed to the
        /// server before the manager destroys them.
        /// </summary>
        private void CleanMapLocatable(UniversalMapLocatable locatable)
        {
            if (locatable.TryGetComponent(out NetworkObject networkObj))
            {
                if (!networkObj.IsSpawned)
                {
                    Logger.Debug(this,
                        $"Attempting to clean a de-spawned locatable {locatable.name} ({locatable.GetInstanceID()})");
                    return;
                }

                // Never cleanup the network object as the client is the one responsible for this.
                networkObj.ChangeOwnership(NetworkManager.ServerClientId);
            }

            // Clean through the map locatable manager
            MapLocatableManager.Instance.DestroyMapLocatable(locatable);
        }

        /// <summary>
        /// Zeroing the timeout cancels any pending hide, because HideTooltipAsync exits when it
        /// sees zero.
        /// </summary>
        private void DisplayMenuOnHover(AbsorberEventData eventData)
        {
            _timeoutTime = 0;
            _measuredDistanceDisplay.SetDisplayTooltipState(true);
        }

        /// <summary>
        /// Schedules a hide only when none is pending. Example: at local time 10.0 the timeout
        /// becomes 13.0. Network events use server time instead.
        /// </summary>
        private void HideMenuOnHover(AbsorberEventData eventData)
        {
            if (_timeoutTime == 0)
            {
                _timeoutTime = NetworkManager.Singleton.LocalTime.Time + TimeoutDuration;
                if (eventData.IsNetworkEvent)
                {
                    _timeoutTime = NetworkManager.Singleton.ServerTime.Time + TimeoutDuration;
                }
                HideTooltipAsync().Forget();
            }
        }

        // Hide the tooltip text after 3 seconds
        private async UniTask HideTooltipAsync()
        {
            // If a hover restarts during the wait, _timeoutTime becomes zero, the condition passes
            // at once and the early return keeps the tooltip visible.
            await UniTask.WaitUntil(() => _timeoutTime <= NetworkManager.Singleton.ServerTime.Time, PlayerLoopTiming.Update, despawnCancellationToken);
            if (_timeoutTime == 0)
                return;
            _measuredDistanceDisplay.SetDisplayTooltipState(false);
        }

        /// <summary>
        /// Skipped while grabbed, so the midpoint keeps its last visibility during a drag.
        /// </summary>
        private void UpdatePinVisuals()
        {
            if (_isGrabbed.Value)
            {
                return;
            }

            tooltipMidpoint.SetActive(ActiveMap.Current.IsInBounds(tooltipMidpoint.transform.position));
        }

        /// <summary>
        /// Runs only on rendering peers that are spawned and have two fully built pins. It turns
        /// the models toward each other and then updates pin visuals once both referenced objects
        /// are spawned.
        /// </summary>
        private void Update()
        {
            if (PlatformUtils.IsRunningHeadless)
                return;

            if (!IsSpawned || _mapLocatables.Count < 2 ||
                !_mapLocatables[0].IsFullyBuilt || !_mapLocatables[1].IsFullyBuilt)
                return;

            if (_target1.Value.TryGet(out var target1))
            {
                // The start model is turned only when it is a plain pin or the tape is flagged as
                // a full measuring tape, so an attached asset keeps its own orientation.
                if (!_isAssetAttached.Value || _isFullMeasuringTape)
                    _mapLocatables[0].RenderModel.transform.LookAt(_mapLocatables[1].RenderModel.transform);
            }

            if (_target2.Value.TryGet(out var target2))
            {
                var firstModel = _mapLocatables[0].RenderModel;
                // The end pin faces the start model, or the start container when there is no
                // model.
                _mapLocatables[1].RenderModel.transform.LookAt(firstModel != null
                    ? firstModel.transform
                    : _mapLocatables[0].RenderContainer.transform);
            }

            // Don't animate anything unless all of the locatables are spawned
            if (target1?.IsSpawned != true || target2?.IsSpawned != true)
                return;

            UpdatePinVisuals();
        }

        /// <summary>
        /// Any client may call this; when the server itself invokes it, execution is deferred
        /// instead of running immediately.
        /// </summary>
        [Rpc(SendTo.Server, RequireOwnership = false, DeferLocal = true)]
        void UpdateGrabStatus_ServerRPC(bool value)
        {
            _isGrabbed.Value = value;
        }

        /// <summary>
        /// The start pin, or the attached asset, stands for the tool's location.
        /// </summary>
        public override UniversalMapLocatable GetMapLocatable()
        {
            return _mapLocatables[0];
        }

        /// <summary>
        /// Moves every pin to the location, then places the end pin spawnXOffset horizontally
        /// toward the map centre and forces a distance reading between the two.
        /// </summary>
        public override void Relocate(Location location)
        {
            foreach(var each in _mapLocatables)
                LocationMapService.Instance.UpdateLocation(each, location);
            
            var startPosition = LocationMapService.Instance.MapToWorldPosition(_mapLocatables[0].MapCoords);

            var dirCenter = ActiveMap.Current.transform.position - startPosition;
            dirCenter.y = 0;

            var tapeStartLocation = startPosition + Vector3.Normalize(dirCenter) * spawnXOffset;
            var tapeStartLocationMap = LocationMapService.Instance.WorldToMapLocation(tapeStartLocation);
            
            LocationMapService.Instance.UpdateLocation(_mapLocatables[1], tapeStartLocationMap);
            _measuredDistanceDisplay.ForceUpdate(location, tapeStartLocationMap);
        }

        /// <summary>
        /// An off-map position is clamped to the nearest point on the map's collider, nudged
        /// outOfMapSpawnOffset toward the centre, and then relocated as a map location.
        /// </summary>
        public override void Relocate(Vector3 position)
        {
            var pos = position;
            if (!ActiveMap.Current.IsInBounds(position))//checking if the position is out of the map
            {
                //instead of letting the object spawn out of bounds, calculate a new vector3 possition and clamp it within bounds
                pos = ActiveMap.Current.GetBoundingCollider().ClosestPoint(position);//closest point to map object is clamped to the selected posibblity
                var dir = (ActiveMap.Current.transform.position - pos).normalized;//direction from the position to the map center
                pos += dir * outOfMapSpawnOffset;//add small offset to the pos for better visuals
            }
            var location = LocationMapService.Instance.WorldToMapLocation(pos);
            Relocate(location);
        }

        /// <summary>
        /// Must be called before spawn, because SetupTool reads _loadFromDisk once at start to
        /// choose between waiting for these pins and generating new ones.
        /// </summary>
        public void SetTapeGuids(long tapeStart, long tapeEnd)
        {
            _loadFromDisk = true;
            FindTapes(tapeStart, tapeEnd, despawnCancellationToken).Forget();
        }

        /// <summary>
        /// Bit 1 records a found start and bit 2 a found end, and each guid is searched in the map
        /// locatable manager first, then among devices. Example: the start is found on frame 1
        /// (flag 1) and the end on frame 3 (flag 3), which ends the loop; the pins are then
        /// appended in start, end order.
        /// </summary>
        private async UniTaskVoid FindTapes(long tapeStart, long tapeEnd, CancellationToken token)
        {
            _mapLocatables.Clear();
            var flag = 0;
            var locatables = new UniversalMapLocatable[2];
            while (!token.IsCancellationRequested && flag < 3)
            {
                if ((flag & 1) == 0)
                {
                    var mapLocatable = MapLocatableManager.Instance.FindMapLocatableByGuid(tapeStart); 
                    if (mapLocatable == null)
                        mapLocatable = DeviceManager.Instance.GetDeviceByInstanceGuid(tapeStart);

                    if (mapLocatable != null)
                    {
                        locatables[0] = mapLocatable;
                        flag += 1;
                    }
                }

                if ((flag & 2) == 0)
                {
                    var mapLocatable = MapLocatableManager.Instance.FindMapLocatableByGuid(tapeEnd);
                    if (mapLocatable == null)
                        mapLocatable = DeviceManager.Instance.GetDeviceByInstanceGuid(tapeEnd);
                    
                    if (mapLocatable != null)
                    {
                        locatables[1] = mapLocatable;
                        flag += 2;
                    }
                }
                await UniTask.NextFrame(token);
            }

            _mapLocatables.AddRange(locatables);
        }

        /// <summary>
        /// Returns false with zero outputs when a pin lacks a networked bridge component. With no
        /// pins at all, the spawned tool is also despawned.
        /// </summary>
        public bool GetTapeGuids(out long tapeStart, out long tapeEnd, out bool isAssetTape)
        {
            tapeStart = 0;
            tapeEnd = 0;
            isAssetTape = false;
            if (_mapLocatables.Count == 0)
            {
                Logger.Warning(this, "Measuring tape's end and start are not assigned, destroying object");
                if (IsSpawned)
                {
                    NetworkObject.Despawn();
                }

                return false;
            }

            if (!_mapLocatables[0].TryGetMapLocatableComponent<UniversalNetworkedMapLocatableBridge>(out var locatableBridge))
                return false;
            tapeStart = locatableBridge.GetGuid;
            if (!_mapLocatables[1].TryGetMapLocatableComponent(out locatableBridge))
                return false;
            tapeEnd = locatableBridge.GetGuid;
            isAssetTape = _isAssetAttached.Value;

            return true;
        }

        /// <summary>
        /// Only valid before spawn. It marks the tape as asset-attached, starts searching for the
        /// asset, spawns the tool and parents it under the UI container.
        /// </summary>
        public void SetAssetTapeGuid(long assetGuid)
        {
            if (IsSpawned)
            {
                Logger.Error(this, "Tried to set the owner asset of a measuring tape after it was spawned!");
                return;
            }

            _isAssetAttached = new NetworkVariable<bool>(true);
            FindAssetByGuid(assetGuid, despawnCancellationToken).Forget();
            NetworkObject.Spawn();
            NetworkObject.transform.SetParent(AbsorberSceneManager.Instance.UIContainer.transform);
        }
        
        /// <summary>
        /// Waits until both pins exist, then moves the end pin to the given location.
        /// </summary>
        public void SetTapeEndLocation(Location location)
        {
            SetTapeEndAsync(location, despawnCancellationToken).Forget();
        }

        /// <summary>
        /// Lets Update rotate the start model even when an asset is attached.
        /// </summary>
        public void SetMeasuringMapLocatable()
        {
            _isFullMeasuringTape = true;
        }

        private async UniTaskVoid SetTapeEndAsync(Location location, CancellationToken token)
        {
            await UniTask.WaitUntil(() => _mapLocatables.Count >= 2, PlayerLoopTiming.Update, token);

            if (token.IsCancellationRequested)
                return;

            LocationMapService.Instance.UpdateLocation(_mapLocatables[1], location);
        }

        /// <summary>
        /// Routes through the server RPC so that the server performs the despawn.
        /// </summary>
        public void DestroyTape()
        {
            DestroyTapeRpc();
        }
        
        [Rpc(SendTo.Server, RequireOwnership = false, DeferLocal = true)]
        public void DestroyTapeRpc()
        {
            OnDespawn(null);
        }

        /// <summary>
        /// Polls each frame until the asset appears, the token is cancelled, or loading from disk
        /// takes over, since FindTapes then supplies the list. Only a found asset is added, as
        /// entry 0.
        /// </summary>
        private async UniTaskVoid FindAssetByGuid(long assetGuid, CancellationToken token)
        {
            // the tape is given to us from the xr-tools, we need to wait for the 
            // asset to join lobby so we can attach the tape
            UniversalMapLocatable asset = null;
            while (asset == null && !token.IsCancellationRequested && !_loadFromDisk)
            {
                var mapLocatable = MapLocatableManager.Instance.FindMapLocatableByGuid(assetGuid);
                if (mapLocatable == null)
                    mapLocatable = DeviceManager.Instance.GetDeviceByInstanceGuid(assetGuid);

                if (mapLocatable != null)
                {
                    asset = mapLocatable;
                    break;
                }
                await UniTask.NextFrame(token);
            }
            
            if (asset == null || token.IsCancellationRequested || _loadFromDisk)
                return;
            
            _mapLocatables.Add(asset);
        }

        /// <summary>
        /// The logger is created on first use.
        /// </summary>
        private static ILogger Logger => _loggerLazy.Value;

        private static Lazy<ILogger> _loggerLazy = new(ZLog.GetLogger<PointToPointMeasuringTool>);
        
        /// <summary>
        /// Runs at subsystem registration and replaces an already created lazy logger, so the next
        /// play session obtains a fresh logger rather than the previous one.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void OnRuntimeInitializeOnLoadMethod()
        {
            if (_loggerLazy.IsValueCreated)
            {
                _loggerLazy = new Lazy<ILogger>(ZLog.GetLogger<PointToPointMeasuringTool>);
            }
        }
    }
}

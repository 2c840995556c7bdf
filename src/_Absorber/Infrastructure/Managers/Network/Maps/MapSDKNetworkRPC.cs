/*
 * Keeps a map's view (zoom, centre latitude/longitude, local dimensions) in step across the
 * network through an owner-written network variable, plus server RPCs that let any client move the
 * map. On spawn it binds the child AbsorberMap, subscribes to network ticks, ownership returns and
 * state changes. On each tick the current owner publishes the map's state when it differs from the
 * replicated one. Non-owners apply incoming states, eased over a few fixed frames on clients and
 * set directly otherwise. Move requests run on the server, which takes super ownership, changes
 * the map and then hands ownership back.
 */
using Cysharp.Threading.Tasks;
using System;
using System.Threading;
using _Absorber.Core.Extensions.Logging;
using Sirenix.OdinInspector;
using Microsoft.Extensions.Logging;
using ILogger = Microsoft.Extensions.Logging.ILogger;
using UnityEngine;
using Unity.Netcode;
using _Absorber.Core.Maps.Absorber;
using _Absorber.Core.Maps.Locations;
using _Absorber.Core.Network;
using _Absorber.Core.Network.Utils;
using _Absorber.Infrastructure.Managers.Network.MapLocatable;
using _Absorber.Infrastructure.Managers.Network.Utility;
using _Absorber.Infrastructure.Maps.ActiveMap;
using Cysharp.Threading.Tasks.Linq;
using Sirenix.Serialization;
using Unity.Netcode.Components;
using UnityEngine.InputSystem;
using UnityNetcodePerformanceTools;

namespace _Absorber.Infrastructure.Managers.Network.Maps
{
    [RequireComponent(typeof(NetworkObjectOwnershipManager))]
    [AbsLog("")]
    public class MapSDKNetworkRPC : SerializedNetworkBehaviour
    {
        /// <summary>
        /// Guards the server-side move started by the last move RPC; each new move or cancel
        /// request cancels and disposes it so an older smooth move stops and cannot return
        /// ownership afterwards.
        /// </summary>
        private CancellationTokenSource _ownershipTokenSource = new CancellationTokenSource();
        private AbsorberMap _map;

        /// <summary>
        /// Cancels the previous eased update on a client when a newer state arrives, so only one
        /// SmoothMapMovements runs at a time.
        /// </summary>
        private CancellationTokenSource _currentDampen = new CancellationTokenSource();
        private NetworkObjectOwnershipManager _mapOwnership;
        
        private bool _isAnimating;
        
        /// <summary>
        /// Only the current owner may write this; every peer reads it, and MapStateUpdate reacts to
        /// its changes.
        /// </summary>
        private readonly NetworkVariable<MapState> _mapState = new NetworkVariable<MapState>(default, NetworkVariableReadPermission.Everyone, NetworkVariableWritePermission.Owner);

        [OdinSerialize]
        public MapState CurrentMapState
        {
            get
            {
                // Before spawn the variable is not live, so callers get a zeroed state instead.
                if (IsSpawned)
                {
                    return _mapState.Value;
                }
                return default;
            }
            set
            {
            }
        }

        /// <summary>
        /// Replicated snapshot of the map view; equality compares fields exactly, so any change,
        /// however small, counts as new state.
        /// </summary>
        public struct MapState : INetworkSerializable, IEquatable<MapState>
        {
            public float zoom;
            public double lat;
            public double lon;
            public Vector2 localMapDim;
            public bool forceUpdate;

            public void NetworkSerialize<T>(BufferSerializer<T> serializer) where T : IReaderWriter
            {
                serializer.SerializeValue(ref zoom);
                serializer.SerializeValue(ref lat);
                serializer.SerializeValue(ref lon);
                // Dimensions go over the wire at half precision, so receivers can see slightly
                // rounded sizes.
                serializer.SerializeVector2AsHalf2(ref localMapDim);
                serializer.SerializeValue(ref forceUpdate);
            }

            public bool Equals(MapState other)
            {
                return zoom.Equals(other.zoom) &&
                       lat.Equals(other.lat) &&
                       lon.Equals(other.lon) &&
                       localMapDim.Equals(other.localMapDim) &&
                       forceUpdate == other.forceUpdate;
            }

            public override bool Equals(object obj)
            {
                return obj is MapState other && Equals(other);
            }

            public override int GetHashCode()
            {
                return HashCode.Combine(zoom, lat, lon, localMapDim, forceUpdate);
            }

            public static bool operator ==(MapState left, MapState right)
            {
                return left.Equals(right);
            }

            public static bool operator !=(MapState left, MapState right)
            {
                return !left.Equals(right);
            }
        }

        public override void OnNetworkSpawn()
        {
            base.OnNetworkSpawn();
            
            // ActiveMap is given the map first because the ownership manager used below is read
            // from it.
            _map = GetComponentInChildren<AbsorberMap>();
            ActiveMap.Setup(_map);
            _mapOwnership = ActiveMap.NetworkOwnershipManager;
            _mapOwnership.OnReturnOwnership += OnReturnOwnership;
            
            _mapState.OnValueChanged += MapStateUpdate;
            
            NetworkManager.Singleton.NetworkTickSystem.Tick += NetworkTickSystemOnTick;

            // The server seeds the variable from its own map; a joining client instead applies the
            // state it received, so its view starts where the owner's is.
            if (IsServer)
            {
                UpdateNetworkVariable();
            }
            else
            {
                _map.SetZoomLevel(_mapState.Value.zoom);
                _map.CenterMap(_mapState.Value.lat, _mapState.Value.lon);
                _map.SetDimensions(_mapState.Value.localMapDim);
            }

        }

        public override void OnNetworkDespawn()
        {
            NetworkManager.Singleton.NetworkTickSystem.Tick -= NetworkTickSystemOnTick;
            _mapOwnership.OnReturnOwnership -= OnReturnOwnership;
            base.OnNetworkDespawn();
        }

        private void NetworkTickSystemOnTick()
        {
            // Every peer ticks, but only the owner may write the variable.
            if (!IsOwner) return;
            
            UpdateNetworkVariable();
        }

        private void UpdateNetworkVariable()
        {
            Location loc = _map.GetMapCenterLatLong();
            MapState state = new MapState { zoom = _map.GetZoomLevel(), lat = loc.Latitude, lon = loc.Longitude, localMapDim = _map.GetMapDimensions()};  
            
            // The state is built first, but non-owners stop here without writing.
            if (!IsOwner) return;
            
            MapState currentState = CurrentMapState;
            // Skipping unchanged states avoids sending a network update every tick.
            if (!currentState.Equals(state))
            {
                _mapState.Value = state;
            }
        }
        
        /// <summary>
        /// Called on the Non-Super Owner when the ownership is returned
        /// </summary>
        private void OnReturnOwnership()
        {
            // Only non-server, owners should be calling this
            if (!IsOwner || IsServer) return;
            
            // Reconcile on the server
            _lastClientTime = this.NetworkManager.LocalTime.Time;
            // The recorded local time is compared with server time in MapStateUpdate, so this peer
            // ignores incoming states until the server clock passes that moment.
            Location loc = _map.GetMapCenterLatLong();
            OnReturnOwnership_ServerRPC(loc.Latitude, loc.Longitude, _map.GetZoomLevel());
        }

        /// <summary>
        /// Local network time at the last ownership return; zero until one happens, so the check in
        /// MapStateUpdate passes.
        /// </summary>
        private double _lastClientTime;
        [ServerRpc(RequireOwnership = false)]
        private void OnReturnOwnership_ServerRPC(double latitude, double longitude, float zoomLevel)
        {
            // Runs on the server with the returning owner's final view, so the server's map
            // matches it.
            _map.SetZoomLevel(zoomLevel);
            _map.CenterMap(latitude, longitude);
        }
        
        
        private void MapStateUpdate(MapState prev, MapState state)
        {
            // The owner already shows this state, having written it.
            if (IsOwner) return;

            // The server rejects owners if the time is invalid, so we should clients as well
            if (_lastClientTime - NetworkManager.ServerTime.Time > 0) return;
            
            // While tracking we need the map to have the same dimensions in order to keep user tracking stable
            _map.SetDimensions(state.localMapDim);
            
            // Cancelling before replacing stops an older easing loop at its next check; the new
            // source is also linked to despawnCancellationToken.
            _currentDampen.Cancel();
            _currentDampen = CancellationTokenSource.CreateLinkedTokenSource(despawnCancellationToken);
            // Clients, host included, ease the change; a server that is not a client sets it at
            // once.
            if (IsClient)
            {
                SmoothMapMovements(state, _currentDampen.Token).Forget();
            }
            else
            {
                _map.SetZoomLevel(state.zoom);
                _map.CenterMap(state.lat, state.lon);   
            }
        }

        private async UniTaskVoid SmoothMapMovements(MapState state, CancellationToken token)
        {
            float tickRate = NetworkManager.Singleton.NetworkTickSystem.TickRate;
            float visualFPS = 1f / Time.fixedDeltaTime;
            // Number of fixed steps per network tick, rounded up. Example: fixedDeltaTime 0.02
            // gives 50, tick rate 30 gives ceil(1.67) = 2, so one halfway step and then the final
            // values; at tick rate 60 the ratio is 1, the loop does not run and the target is set
            // directly.
            int ratio = Mathf.CeilToInt(visualFPS / tickRate);

            // First interpolate Zoom levels and center positions, maintaining the original dimensions of the map (since it is different per screen)
            float zStart = _map.GetZoomLevel();
            Location center = _map.GetMapCenterLatLong();
                
            for (int i = 1; i < ratio && !token.IsCancellationRequested; i++)
            {
                float frac = (float)i / ratio;
                float z = Mathf.Lerp(zStart, state.zoom, frac);
                // Latitude and longitude are blended linearly from the start centre, step by step
                // across the fixed frames.
                double lat = center.Latitude * (1f - frac) + state.lat * frac;
                double lon = center.Longitude * (1f - frac) + state.lon * frac;
                    
                _map.SetZoomLevel(z);
                _map.CenterMap(lat, lon);
                await UniTask.NextFrame(PlayerLoopTiming.FixedUpdate, token);
            }

            // A newer state or despawn has taken over, so the final snap is skipped.
            if (token.IsCancellationRequested) return;

            // just to be safe, make sure the remaining values are correct in case of floating point inconsistencies!
            _map.SetZoomLevel(state.zoom);
            _map.CenterMap(state.lat, state.lon);
        }
        
        [Rpc(SendTo.Server, RequireOwnership = false, DeferLocal = false)]
        public void UpdateMapLocation_ServerRPC(double latitude, double longitude, float zoomLevel)
        {
            // A direct move stops any followed target, otherwise tracking would pull the map back.
            TrackedObjectNetworkManager.Instance.UnregisterCurrentFollowTarget();
            // cancel any smoothing operations
            if (_ownershipTokenSource != null && !_ownershipTokenSource.IsCancellationRequested)
            {
                _ownershipTokenSource.Cancel();
                _ownershipTokenSource.Dispose();
            }
            _ownershipTokenSource = CancellationTokenSource.CreateLinkedTokenSource(despawnCancellationToken);
            
            // The server takes super ownership so its map edits are the ones published to everyone
            // on the next tick.
            if (!_mapOwnership.HasServerSuperOwnership)
                _mapOwnership.RequestOwnership(this, true);
            
            _map.SetZoomLevel(zoomLevel);
            _map.CenterMap(latitude, longitude);
            
            // Ownership goes back right after the instant change.
            _mapOwnership.ReturnOwnership(this);
        }
        
        [Rpc(SendTo.Server, RequireOwnership = false, DeferLocal = false)]
        public void UpdateMapLocationSmooth_ServerRPC(double lat, double lon, float zoomLevel, bool cancelTrack = true, float timeScale = 1f, int curveIndex = -1)
        {
            if (cancelTrack)
            {
                TrackedObjectNetworkManager.Instance.UnregisterCurrentFollowTarget();
                _map.CancelMapStateSmooth();
            }
                
            // Null after CancelMapStateSmooth_ServerRPC, so the check also covers that case.
            CancellationTokenSource cancellationTokenSource = _ownershipTokenSource;
            if (cancellationTokenSource != null && !cancellationTokenSource.IsCancellationRequested)
            {
                _ownershipTokenSource.Cancel();
                _ownershipTokenSource.Dispose();
            }
            _ownershipTokenSource = CancellationTokenSource.CreateLinkedTokenSource(despawnCancellationToken);

            // Runs unawaited; the RPC returns while the move continues over frames.
            UniTaskVoid task = UpdateMapLocationAsync(lat, lon, zoomLevel, _ownershipTokenSource.Token, timeScale, curveIndex);
            task.Forget();
        }

        private async UniTaskVoid UpdateMapLocationAsync(double lat, double lon, float zoomLevel, CancellationToken token, float timeScale = 1f, int curveIndex = -1)
        {
            // Waits one frame before taking ownership; a move or cancel request arriving in
            // between cancels the token and stops the move before it starts.
            await UniTask.DelayFrame(1, PlayerLoopTiming.Update, token);
            
            if (token.IsCancellationRequested) return;
            if (!_mapOwnership.HasServerSuperOwnership) _mapOwnership.RequestOwnership(this, true);
            
            await _map.SetMapStateSmooth(lat, lon, zoomLevel, timeScale, curveIndex, token);

            if (token.IsCancellationRequested) return;
            
            // Ownership is returned only when the move finished uncancelled; a replacing request
            // handles ownership itself.
            _mapOwnership.ReturnOwnership(this);
        }
        
        [Rpc(SendTo.Server, RequireOwnership = false, DeferLocal = false)]
        public void CancelMapStateSmooth_ServerRPC()
        {
            // Leaves the field null; the move RPCs handle null before creating a new source.
            _ownershipTokenSource?.Cancel();
            _ownershipTokenSource?.Dispose();
            _ownershipTokenSource = null;
            
            _map.CancelMapStateSmooth();

            // Ownership goes back only if the server currently holds it, such as during an
            // interrupted smooth move.
            if (_mapOwnership.HasServerSuperOwnership)
                _mapOwnership.ReturnOwnership(this);
        }
        
        /// <summary>
        /// Created lazily so the logger is fetched on first use.
        /// </summary>
        private static Lazy<ILogger> _loggerLazy = new(() => ZLog.GetLogger<MapSDKNetworkRPC>());
        private static ILogger Logger => _loggerLazy.Value;

        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void OnRuntimeInitializeOnLoadMethod()
        {
            // Runs at subsystem registration, before scene load; a logger from an earlier play
            // session is dropped so a fresh one is created when next needed.
            if(_loggerLazy.IsValueCreated)
                _loggerLazy = new(() => ZLog.GetLogger<MapSDKNetworkRPC>());
        }
    }
}

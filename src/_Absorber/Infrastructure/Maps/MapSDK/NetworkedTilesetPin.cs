/*
 * Spawns a map tileset from networked metadata and keeps its visibility and placement in sync
 * between server and clients. The server calls ServerInit, which waits for the scene, spawns the
 * network object, runs SetupMapPin and then raises _isMetadataLoaded. Clients run the same
 * SetupMapPin from OnNetworkSpawn but wait for that flag first. Both sides then hand the metadata
 * to the ITilesetBinding, first through CreateMapPin and then through InitTileset. Edits from any
 * peer go through server RPCs that rewrite the networked metadata, and every peer reapplies it in
 * OnMetadataChanged. A polling loop enables the binding only while the map is zoomed past MaxZoom
 * and the synced visibility flag is set.
 */
#region

using System;
using System.Threading;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.Maps.Absorber;
using _Absorber.Core.Maps.ModelTiles;
using _Absorber.Core.Network.Primatives;
using Cysharp.Threading.Tasks;
using Unity.Netcode;
using UnityEngine;
using _Absorber.Core.Network.Utils;
using _Absorber.Infrastructure.Managers.Scenes;

#endregion

namespace _Absorber.Infrastructure.Maps.MapSDK
{
    /// <summary>
    /// Used to spawn tilesets into the scene using a 3D model as tileset data. Handles the networking
    /// Handles setting model PhysicsLayer needed by the SDK
    /// Also is render-target agnostic where it automatically will configure the selected map render target (AbsorberMap)
    /// </summary>
    [AbsLog]
    public class NetworkedTilesetPin : AbsNetworkBehaviour, ITilesetPin
    {
        /// <summary>
        /// Not readonly because InitTilesetTask swaps in a new variable seeded with the server's
        /// data.
        /// </summary>
        private NetworkVariable<NetworkedTilesetData> _pinMetadata = new(default);
        /// <summary>
        /// Set only by the server, at the end of InitTilesetTask; pure clients block in SetupMapPin
        /// until it turns true.
        /// </summary>
        private readonly NetworkVariable<bool> _isMetadataLoaded = new(false);
        private readonly NetworkVariable<bool> _isVisible = new(false);

        /// <summary>
        /// Stores default visible status of the tileset. Allows it to be reset upon changing between play mode/edit mode
        /// </summary>
        private bool _defaultVisibleStatus = true;
        /// <summary>
        /// Last server-certified metadata, set by InitTilesetTask and by
        /// SaveTilesetMetadata_ServerRpc; ResetTilesetMetadata_ServerRpc restores the pin to it.
        /// </summary>
        private NetworkedTilesetData _initialData;
        /// <summary>
        /// Physics layer assigned to the pin object in OnNetworkSpawn.
        /// </summary>
        private const int LayerId = 7;
        private AbsorberMap _targetRenderer;
        private ITilesetBinding _tilesetBinding;
        private TilesetPinEditTool _pinEditTool;

        // Zoom level at which to disable the tileset
        private const float MaxZoom = 10;
        /// <summary>
        /// Number of frames HideAtZoom waits between zoom checks.
        /// </summary>
        private const int ZoomUpdateDelay = 30;

        /// <summary>
        /// Metadata about the current pin. Sync'd throughout the network 
        /// </summary>
        public NetworkedTilesetData PinMetadata
        {
            get => _pinMetadata.Value;
            protected set => _pinMetadata.Value = value;
        }

        public bool IsMetadataLoaded => _isMetadataLoaded.Value;

        public GameObject OwnerGameObject => gameObject;

        public NetworkObject OwnerNetworkObject => NetworkObject;

        public event Action PinMetadataUpdated;
        
        private static Microsoft.Extensions.Logging.ILogger Logger => _loggerLazy.Value;
        /// <summary>
        /// Created on first access so the logger is requested only when something is actually
        /// logged.
        /// </summary>
        private static Lazy<Microsoft.Extensions.Logging.ILogger> _loggerLazy = new(ZLog.GetLogger<NetworkedTilesetPin>);

        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.AfterSceneLoad)]
        private static void OnRuntimeInitializeOnLoadMethod()
        {
            // Only a logger that was already created is dropped; the next Logger access then
            // requests a fresh one.
            if (_loggerLazy.IsValueCreated)
                _loggerLazy = new Lazy<Microsoft.Extensions.Logging.ILogger>(ZLog.GetLogger<NetworkedTilesetPin>);
        }

        #region UNITY EVENTS
        
        public bool HasEditTool => _pinEditTool != null;
        
        private void Awake()
        {
            _tilesetBinding = GetComponent<ITilesetBinding>();
        }

        /// <summary>
        /// Handles everything that needs to be done to set it up as a Pin (Building layers, visibility, metadata)
        /// Will wait until the game level to load and models/tilesets are all ready
        /// </summary>
        public override void OnNetworkSpawn()
        {
            base.OnNetworkSpawn();
            gameObject.layer = LayerId;
            
            // Server sets up all initial state for the visible status
            _defaultVisibleStatus = true;
            _isVisible.OnValueChanged += OnVisibleChanged;
            // Applies the current synced value at once. Until SetupMapPin assigns _targetRenderer,
            // this call returns early, so the first effective toggle comes from SetupMapPin or
            // HideAtZoom.
            OnVisibleChanged(previous: false, _isVisible.Value);
            
            // Clients fetch setup on their own since it's not a NetworkedVar (would take too long to sync)
            if (!IsServer)
                ClientInit();
            
            // Clients get notified when metadata is ready to set it up
            _pinMetadata.OnValueChanged += OnMetadataChanged;
            // Handles metadata that was already synced before the handler was attached; default
            // data is ignored inside the handler.
            OnMetadataChanged(previous: default, PinMetadata);
        }


        public override void OnNetworkDespawn()
        {
            base.OnNetworkDespawn();
            // Dropping all subscribers keeps despawned pins from raising callbacks into listeners
            // that outlive them.
            PinMetadataUpdated = null;
            _isVisible.OnValueChanged -= OnVisibleChanged;
            _pinMetadata.OnValueChanged -= OnMetadataChanged;
        }
        
        #endregion

        #region MODEL SDK
        
        /// <summary>
        /// When metadata changes, propogate it to other components
        /// </summary>
        private void OnMetadataChanged(NetworkedTilesetData previous, NetworkedTilesetData newValue)
        {
            // No data
            if (newValue.Equals(default(NetworkedTilesetData)))
                return;

            // The event is raised before the binding updates, so subscribers see the new
            // PinMetadata while the binding still shows the old layout.
            PinMetadataUpdated?.Invoke();
            
            // Null when the GameObject has no ITilesetBinding component, in which case only the
            // event fires.
            _tilesetBinding?.UpdateTileset(newValue);
        }

        /// <summary>
        /// When visibility changes, check against another property to see if should show
        /// </summary>
        private void OnVisibleChanged(bool previous, bool visible)
        {
            // Both arguments are ignored; the handler reads _isVisible directly and also checks
            // the zoom.
            OnVisibleChangedInternal();
        }
        
        /// <summary>
        /// Initialize on the server and sync it with clients
        /// </summary>
        public void ServerInit(NetworkedTilesetData data)
        {
            // Fire-and-forget, so exceptions and cancellation stay inside the task rather than
            // reaching the caller.
            InitTilesetTask(data, despawnCancellationToken).Forget();
        }

        /// <summary>
        /// Set everything up on the client since it's not a networked variable/takes too long to sync from server
        /// </summary>
        private void ClientInit()
        {
            // Grab metadata
            SetupMapPin(despawnCancellationToken).Forget();
            
            // For clarity on hierarchy
            gameObject.name = PinMetadata.tilesetName;
        }
        #endregion

        

        /// <summary>
        /// Runs on the server only. The order is: seed the metadata, wait for the scene, spawn, set
        /// up locally, then mark the metadata as loaded. Clients therefore never pass their wait
        /// before the server has finished its own setup.
        /// </summary>
        private async UniTaskVoid InitTilesetTask(NetworkedTilesetData data, CancellationToken token = default)
        {
            _pinMetadata = new NetworkVariable<NetworkedTilesetData>(data);
            _initialData = data;
            
            // Wait for scene load to start on server/host
            await UniTask.WaitUntil(() => SceneTransitionManager.Instance.IsSceneReady(), cancellationToken: token);
            // Stops without spawning if the pin was cancelled while the scene was loading.
            if (token.IsCancellationRequested) return;
            
            if (NetworkObject != null)
            {
                NetworkObject.Spawn();
            }

            await SetupMapPin(token);

            _isMetadataLoaded.Value = true;
        }
        
        /// <summary>
        /// Sets up the pin to start being used on the SDK. Called by server and client.
        /// </summary>
        private async UniTask SetupMapPin(CancellationToken token = default)
        {
            // Both server and client paths wait for the scene here, even though InitTilesetTask
            // has already waited once on the server.
            await UniTask.WaitUntil(() => SceneTransitionManager.Instance.IsSceneReady(), cancellationToken: token);
            
            // Spawns tilesets in AFTER renderer has a chance to configure the render target
            await UniTask.NextFrame(cancellationToken: token);
            if (token.IsCancellationRequested) return;
            
            if (_targetRenderer == null)
            {
                // Resolved once and kept; later calls reuse the cached renderer.
                _targetRenderer = ActiveMap.ActiveMap.Renderer;
            }
            
            // Client needs to wait to receive data first
            if (IsClient && !IsServer)
            {
                // A host is both client and server, so it skips this wait and does not block on
                // its own flag.
                await UniTask.WaitUntil(() => _isMetadataLoaded.Value, cancellationToken: token);
                if (token.IsCancellationRequested) return;
            }

            // Any components which need to be set up for the basic Absorber.Maps SDK map pin
            // One component will do the actual spawning of the tileset type (3D Model, 3DTiles, AMS, etc)
            _tilesetBinding?.CreateMapPin(_targetRenderer.gameObject, PinMetadata);

            // Gives the binding a frame after CreateMapPin before InitTileset configures layers
            // and transforms.
            await UniTask.NextFrame(cancellationToken: token);
            if (token.IsCancellationRequested) return;
            
            // Let the other components set up their initial state (set layers, transforms, etc)
            if (_tilesetBinding != null)
            {
                _tilesetBinding.InitTileset(gameObject, PinMetadata);
            }
            
            // Server sets up the initial visible status
            if (IsServer)
            {
                // Restores the last requested visibility. This write triggers OnVisibleChanged,
                // now with a renderer and binding available.
                _isVisible.Value = _defaultVisibleStatus;
            }

            // Started only after setup, so the zoom polling never runs against a missing renderer.
            HideAtZoom(token).Forget();
        }

        /// <summary>
        /// Show/hide the pin
        /// </summary>
        /// <param name="visible">Whether pin is visible or not</param>
        public void SetTilesetVisible(bool visible)
        {
            // Every peer, including the server, routes through the RPC so that _isVisible is
            // written only on the server.
            SetTilesetVisible_ServerRpc(visible);
        }

        /// <summary>
        /// Gets the tool for editing the pin, creating it if needed.
        /// </summary>
        public MonoBehaviour GetEditTool()
        {
            // Fetch existing tool
            if (_pinEditTool != null)
                return _pinEditTool;
            
            // Create a new tool
            if (!Application.isPlaying)
            {
                // The tool is a new scene object, so outside play mode the method returns null;
                // SaveTilesetMetadata_ServerRpc treats that null as a failure.
                Logger.Error(this, "Can only add a TilesetPinEditTool in play mode. You may create your own custom ones in the scene instead");
                return null;
            }
            
            var toolObject = new GameObject("TilesetPinEditTool");
            // Created as a sibling of the pin under the same parent, not as its child.
            toolObject.transform.SetParent(transform.parent, false);
            _pinEditTool = toolObject.AddComponent<TilesetPinEditTool>();
            _pinEditTool.Init(this);
            
            return _pinEditTool;
        }

        /// <summary>
        /// Can test positions locally first, but if you want to apply it, use SaveTilesetMetadata after some time.
        /// This allows "certifying" certain pin values that should carry across server/client
        /// </summary>
        /// <param name="localPositionDelta"></param>
        /// <param name="localRotationDelta"></param>
        /// <param name="localScale"></param>
        /// <param name="screenSpaceMult"></param>
        public void MoveTileset(Vector3 localPositionDelta, Vector3? localRotationDelta = null, Vector3? localScale = null, float? screenSpaceMult = null)
        {
            // Omitted arguments fall back to the current synced values, so MoveTileset(delta)
            // keeps the present rotation, scale and screen-space multiplier.
            Vector3 targetScale = localScale ?? PinMetadata.ModelScale;
            Vector3 targetRotation = localRotationDelta ?? PinMetadata.rotationOffsetEuler;
            float targetScreenSpaceMult = screenSpaceMult ?? PinMetadata.ssMult;

            MoveTileset_ServerRpc(localPositionDelta, targetRotation, targetScale, targetScreenSpaceMult);

            // Apply locally
            var metaData = PinMetadata;
            // The argument replaces the stored offset rather than adding to it.
            metaData.translationOffset = localPositionDelta;
            metaData.rotationOffsetEuler = targetRotation;
            metaData.ssMult = targetScreenSpaceMult;

            // Apply to binding instantly (server and clients) with transformations so the user can see the tileset move in real time
            _tilesetBinding?.UpdateTileset(metaData);
        }
        
        /// <summary>
        /// Persist certain metaData values related to tileset pins (positions, events, etc)
        /// </summary>
        public void SaveTilesetMetadata()
        {
            // The current synced metadata becomes the new reset target on the server.
            SaveTilesetMetadata_ServerRpc();
        }

        /// <summary>
        /// Resets pin metadata and location. Only useable while in edit mode.
        /// </summary>
        public void ResetTilesetMetadata()
        {
            ResetTilesetMetadata_ServerRpc();
        }

        #region SERVER RPCs

        /// <summary>
        /// As server: control over whether pin should be shown or not
        /// </summary>
        [Rpc(SendTo.Server, RequireOwnership = false)]
        private void SetTilesetVisible_ServerRpc(bool isVisible)
        {
            // Writing only on change avoids a redundant network write when the value is the same.
            if (_isVisible.Value != isVisible)
            {
                _isVisible.Value = isVisible;
            }

            // Recorded even when unchanged, so a later SetupMapPin reapplies the last requested
            // state.
            _defaultVisibleStatus = isVisible;
        }

        /// <summary>
        /// As server: save metadata for pin which we can use on it EVERYWHERE
        /// </summary>
        [Rpc(SendTo.Server, RequireOwnership = false, DeferLocal = true)]
        private void SaveTilesetMetadata_ServerRpc()
        {
            // The save is delegated to the edit tool, so the server creates one on demand if none
            // exists.
            if (!HasEditTool)
            {
                GetEditTool();
            }

            if (_pinEditTool == null)
            {
                Logger.Error(this, "Could not save tileset data! Failed to build edit tool");
                return;
            }

            // Updated before the tool saves, so ResetTilesetMetadata returns to this point
            // afterwards.
            _initialData = PinMetadata;

            _pinEditTool.SaveMetaData_ServerOnly();
        }
        
        /// <summary>
        /// As server: move pin locally and sync with others
        /// </summary>
        [Rpc(SendTo.Server, RequireOwnership = false, DeferLocal = true)]
        private void MoveTileset_ServerRpc(Vector3 localPositionDelta, Vector3 localRotationDelta, Vector3 localScale, float screenSpaceMult)
        {
            var prev = PinMetadata;
            prev.translationOffset = localPositionDelta;
            prev.rotationOffsetEuler = localRotationDelta;
            prev.ssMult = screenSpaceMult;
            prev.ModelScale = localScale;
            // Writing default first guarantees that the final write differs from the previous
            // value, so change handlers fire even if prev equals the old metadata.
            // OnMetadataChanged returns early for the default step.
            _pinMetadata.Value = default;
            _pinMetadata.Value = prev;
        }
        
        
        /// <summary>
        /// As server: resets the pin data and location
        /// </summary>
        [Rpc(SendTo.Server, RequireOwnership = false, DeferLocal = true)]
        private void ResetTilesetMetadata_ServerRpc()
        {
            _pinMetadata.Value = default;
            // Uses the same default-then-value pattern as the move RPC, so the reset always
            // notifies peers.
            _pinMetadata.Value = _initialData;
        }
        #endregion

        #region Optimize Culling
        
        private async UniTaskVoid HideAtZoom(CancellationToken token)
        {
            // Ends on cancellation or if the renderer or binding disappears. A cancelled
            // DelayFrame throws OperationCanceledException, which stays inside this UniTaskVoid.
            while (!token.IsCancellationRequested && _targetRenderer != null && _tilesetBinding != null)
            {
                OnVisibleChangedInternal();
                await UniTask.DelayFrame(ZoomUpdateDelay, cancellationToken: token);
            }
        }
        
        private void OnVisibleChangedInternal()
        {
            if (_targetRenderer == null || _tilesetBinding == null)
                return;
            
            var zoomLevel = _targetRenderer.GetZoomLevel();
            // The check is strictly greater than. At zoom 12 with _isVisible true the binding is
            // enabled. At zoom 10, or whenever _isVisible is false, it is disabled.
            _tilesetBinding.Enabled = zoomLevel > MaxZoom && _isVisible.Value;
        }

#endregion
    }
}

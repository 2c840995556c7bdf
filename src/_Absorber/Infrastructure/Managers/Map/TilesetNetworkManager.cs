/*
 * Keeps every client's list of the map tilesets in the server's current view window in step with
 * the server, and lets any client switch a tileset's visibility. On the server, a loop runs at
 * each frame's LastUpdate. It diffs TilesetPinManager's visible tiles against the last pass and
 * adds or removes entries in the synced VisibleTileNames list. Pin-manager events then keep each
 * entry's load status and name-to-pin references current. A client toggle arrives as a server RPC
 * and is resolved through _serverTileLookup, which the window loop and pin metadata updates both
 * fill. The toggle is saved to the data store and applied through the pin manager or a status
 * broadcast.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.Managers.Session;
using _Absorber.Core.Maps.ModelTiles;
using _Absorber.Core.Network;
using _Absorber.Core.Network.Primatives;
using _Absorber.Core.Services.Definition;
using _Absorber.Core.Singleton;
using _Absorber.Infrastructure.Maps.MapSDK;
using _Absorber.Infrastructure.Maps.Services;
using _Absorber.Infrastructure.Services.DataStore;
using _Absorber.Infrastructure.Services.Provider;
using Cysharp.Threading.Tasks;
using Doozy.Runtime.Signals;
using Microsoft.Extensions.Logging;
using ILogger = Microsoft.Extensions.Logging.ILogger;
using Unity.Collections;
using Unity.Netcode;
using UnityEngine;
using UnityEngine.Serialization;

namespace _Absorber.Infrastructure.Managers.Map
{
    [DefaultExecutionOrder(-1)]
    [AbsLog]
    public partial class TilesetNetworkManager : AbsorberNetworkSingleton<TilesetNetworkManager>,
        ISessionComponent
    {
        /// <summary>
        /// Synced status of one tileset. Equality uses only tileName, so a value holding just a
        /// name works as a search key for IndexOf and Remove on the list.
        /// </summary>
        [Serializable]
        public struct NetcodeTileStatus : INetworkSerializable, IEquatable<NetcodeTileStatus>
        {
            [FormerlySerializedAs("TileName")] public FixedString128Bytes tileName;
            [FormerlySerializedAs("TileLocation")] public NetworkLocation tileLocation;
            [FormerlySerializedAs("IsVisible")] public TilesetPinManager.TileLoadStatus isVisible;
            public NetworkDate tileDate;

            public bool Equals(NetcodeTileStatus other) => tileName.Equals(other.tileName);

            /// <summary>
            /// The same method both writes and reads, so the field order here is the wire format on
            /// both sides.
            /// </summary>
            public void NetworkSerialize<T>(BufferSerializer<T> serializer) where T : IReaderWriter
            {
                serializer.SerializeValue(ref tileName);
                serializer.SerializeValue(ref tileLocation);
                serializer.SerializeValue(ref isVisible);
                serializer.SerializeValue(ref tileDate);
            }
        }

        /// <summary>
        /// Created in Awake rather than here, so it exists before the object spawns. Only the
        /// server changes it, in MaintainTilesetWindow and OnTileLoadStatusChanged_Server.
        /// </summary>
        public NetworkList<NetcodeTileStatus> VisibleTileNames;
        public Action<NetcodeTileStatus> OnTileUpdated;
        public Action<NetworkListEvent<NetcodeTileStatus>> OnTileListUpdated { get; set; }

        /// <summary>
        /// Maps tileset names to their spawned pins so clients can resolve pins by name. The
        /// dictionary is changed in place, so writers must call CheckDirtyState to get the change
        /// sent.
        /// </summary>
        private readonly NetworkVariable<Dictionary<FixedString128Bytes, NetworkBehaviourReference>>
            _tilesetPinLookup = new(new());

        /// <summary>
        /// Server-only index from name to the latest tileset data. Client toggles are resolved
        /// through it, so a tileset not in the window or not refreshed from a pin cannot be
        /// toggled.
        /// </summary>
        private readonly Dictionary<FixedString128Bytes, NetworkedTilesetData> _serverTileLookup = new();

        public event Action<(NetcodeTileStatus, int)> TileUpdatedEvent;

        /// <summary>
        /// Tiles the window held after the last MaintainTilesetWindow pass, used as the baseline
        /// for the next diff.
        /// </summary>
        private List<NetworkedTilesetData> _serverVisibleTiles = new();
        private DataStoreService _dataStore;

        /// <summary>
        /// When false, MaintainTilesetWindow returns at once, so the synced window stays as it is.
        /// </summary>
        public bool updateEnabled = true;

        public override void Awake()
        {
            base.Awake();
            VisibleTileNames = new NetworkList<NetcodeTileStatus>();
            LoadServicesAsync(despawnCancellationToken).Forget();
        }

        private async UniTaskVoid LoadServicesAsync(CancellationToken token)
        {
            await ServicesLoader.AwaitServicesLoaded(token);

            // Only the server writes tileset metadata, so clients never look up the data store.
            if (!IsServer) return;

            _dataStore = ServiceLocator.GetByType<DataStoreDefinition>().FirstOrDefault() as DataStoreService;
            if (_dataStore == null)
            {
                Logger.Warning(this, "Could not load datastore");
            }
        }

        public override void OnNetworkSpawn()
        {
            base.OnNetworkSpawn();

            VisibleTileNames.OnListChanged += OnVisibleTileChanged;

            if (IsServer)
            {
                ServerUpdateLoop(despawnCancellationToken).Forget();
                TilesetPinManager.Instance.onTileLoadStatusChange.AddListener(OnTileLoadStatusChanged_Server);
                TilesetPinManager.Instance.OnTileStatusUpdated += UpdateTileState;
                TilesetPinManager.Instance.OnPinAdded += AddNewPin;
            }
            else
            {
                // Entries that were already in the list before this client spawned raise no change
                // event. Replaying each one as an Add runs them through the same handler as later
                // changes.
                foreach (var netData in VisibleTileNames)
                {
                    OnVisibleTileChanged(new NetworkListEvent<NetcodeTileStatus>()
                    {
                        Index = 0,
                        PreviousValue = default,
                        Type = NetworkListEvent<NetcodeTileStatus>.EventType.Add,
                        Value = netData
                    });
                }
            }
        }

        public override void OnNetworkDespawn()
        {
            // The pin manager singleton may already be gone during teardown, so it is checked
            // before unsubscribing.
            if (IsServer && TilesetPinManager.Instance != null)
            {
                TilesetPinManager.Instance.onTileLoadStatusChange.RemoveListener(OnTileLoadStatusChanged_Server);
                TilesetPinManager.Instance.OnTileStatusUpdated -= UpdateTileState;
                TilesetPinManager.Instance.OnPinAdded -= AddNewPin;
            }

            base.OnNetworkDespawn();
        }

        #region Rpcs

        /// <summary>
        /// Server rpc for when a client toggles a tileset on/off
        /// </summary>
        /// <param name="state">Visibility to toggle to</param>
        /// <param name="tilesetName">tileset name</param>
        [Rpc(SendTo.Server, RequireOwnership = false, DeferLocal = true)]
        public void OnTilesetToggle_ServerRpc(bool state, FixedString128Bytes tilesetName)
        {
            // Names the server does not hold in _serverTileLookup are ignored silently. Hiding a
            // known tileset also clears the current map selection first.
            if (_serverTileLookup.TryGetValue(tilesetName, out var tilesetData))
            {
                if (!state)
                {
                    Signal.Send(StreamId.CommandStream.ClearMapSelection, "");
                }

                OnTilesetToggle_Server(state, tilesetData);
            }
        }

        #endregion

        /// <summary>
        /// Applies a toggle in three steps: record it on the tileset data, persist it, then act on
        /// the pin. Missing data store or pin manager only skips the matching step.
        /// </summary>
        private void OnTilesetToggle_Server(bool state, NetworkedTilesetData tilesetData)
        {
            tilesetData.hideTileset = !state;

            // save new tileset metadata
            if (_dataStore != null)
            {
                Logger.Trace(this,
                    $"Updating tileset {tilesetData.tilesetName} visibility to {!tilesetData.hideTileset} and saving metadata");
                _dataStore.AddItem(tilesetData.GetDataStoreItem()).Forget();
            }
            else
            {
                Logger.Error(this, "Could not save tileset visibility update! DataStore was null");
            }

            // update pin
            if (TilesetPinManager.Instance == null) return;

            try
            {
                // Only a Hidden to shown change or a Shown to hidden change goes through the pin
                // manager. Any other pairing, such as a request while loading or a repeat of the
                // current state, broadcasts InProgress when showing or Hidden when hiding.
                switch (TilesetPinManager.Instance.GetTileStatus(tilesetData))
                {
                    case TilesetPinManager.TileLoadStatus.Hidden when state:
                        TilesetPinManager.Instance.ShowTileset(tilesetData);
                        break;
                    case TilesetPinManager.TileLoadStatus.Shown when !state:
                        TilesetPinManager.Instance.HideTileset(tilesetData);
                        break;
                    default:
                        UpdateTileState(tilesetData,
                            state ? TilesetPinManager.TileLoadStatus.InProgress : TilesetPinManager.TileLoadStatus.Hidden);
                        break;
                }
            }
            catch (Exception e)
            {
                Logger.Error(this, $"{e}");
            }
        }

        /// <summary>
        /// Converts tileset data to the compact network form and sends it to clients by RPC,
        /// without touching VisibleTileNames.
        /// </summary>
        private void UpdateTileState(NetworkedTilesetData tilesetData,
            TilesetPinManager.TileLoadStatus loadStatus)
        {
            var location = new NetworkLocation()
            {
                Latitude = tilesetData.LatLonAlt.LatitudeInDegrees,
                Longitude = tilesetData.LatLonAlt.LongitudeInDegrees,
            };
            var netcodeData = new NetcodeTileStatus
            {
                tileName = tilesetData.tilesetName,
                tileLocation = location,
                isVisible = loadStatus,
                tileDate = tilesetData.modelDate
            };
            UpdateTileState_ClientRpc(netcodeData);
        }

        private async UniTaskVoid ServerUpdateLoop(CancellationToken token)
        {
            while (!token.IsCancellationRequested)
            {
                MaintainTilesetWindow();
                // Waiting for the next frame at LastUpdate gives one window sync per frame, after
                // the frame's Update work. Cancelling the despawn token ends the loop.
                await UniTask.NextFrame(PlayerLoopTiming.LastUpdate, token);
            }
        }

        private void OnTileLoadStatusChanged_Server(NetworkedTilesetData tilesetData,
            TilesetPinManager.TileLoadStatus loadStatus)
        {
            var location = new NetworkLocation()
            {
                Latitude = tilesetData.LatLonAlt.LatitudeInDegrees,
                Longitude = tilesetData.LatLonAlt.LongitudeInDegrees,
            };
            var netcodeData = new NetcodeTileStatus
            {
                tileName = tilesetData.tilesetName,
                tileLocation = location,
                isVisible = loadStatus,
                tileDate = tilesetData.modelDate,
            };

            var oldDataIndex = VisibleTileNames.IndexOf(netcodeData);
            // Only tiles already in the synced window are updated. Status changes for tiles
            // outside it are dropped. The entries equal by name, so the new status is forced in.
            if (oldDataIndex >= 0)
            {
                VisibleTileNames.Set(oldDataIndex, netcodeData, true);
            }
        }

        /// <summary>
        /// Event handlers cannot await, so the registration runs as a detached task tied to
        /// despawn.
        /// </summary>
        private void AddNewPin(ITilesetPin pin)
        {
            AddNewPinAsync(pin, despawnCancellationToken).Forget();
        }

        private async UniTask AddNewPinAsync(ITilesetPin pin, CancellationToken token)
        {
            if (pin is not NetworkBehaviour behaviour) return;
            
            // A NetworkBehaviourReference can only be built for a spawned object, so registration
            // waits until the pin is spawned.
            await UniTask.WaitUntil(() => behaviour.IsSpawned, PlayerLoopTiming.Update, token);
            if (token.IsCancellationRequested) return;

            var tilesetName = (FixedString128Bytes)pin.PinMetadata.tilesetName;
            _tilesetPinLookup.Value[tilesetName] =
                new NetworkBehaviourReference(behaviour);
            _tilesetPinLookup.CheckDirtyState();

            pin.PinMetadataUpdated += () => OnPinMetadataUpdated(pin);
        }

        /// <summary>
        /// Replaces the server's stored data for the pin's tileset with the pin's current metadata,
        /// so later toggles act on the new values. Pins without a tileset name are ignored.
        /// </summary>
        private void OnPinMetadataUpdated(ITilesetPin pin)
        {
            NetworkedTilesetData metaData = pin.PinMetadata;
            if (string.IsNullOrEmpty(metaData.tilesetName)) return;

            var tilesetName = (FixedString128Bytes)pin.PinMetadata.tilesetName;
            Logger.Trace(this, $"Server got metadata update event for tileset {tilesetName} with values {metaData}");
            _serverTileLookup.Remove(tilesetName);
            _serverTileLookup[tilesetName] = metaData;
        }

        #region Public Methods

        /// <summary>
        /// Get NetworkedTilesetPins assocated with a tileset name
        /// </summary>
        public bool TryGetNetworkTilesetBehaviourByName(string tilesetName, out NetworkedTilesetPin pin)
        {
            pin = null;
            // Fails when the name is unknown, when the referenced object can no longer be
            // resolved, or when it is not a NetworkedTilesetPin.
            if (_tilesetPinLookup.Value.TryGetValue(tilesetName, out var netBehaviourRef) &&
                netBehaviourRef.TryGet(out var networkBehaviour))
            {
                if (networkBehaviour is NetworkedTilesetPin networkPin)
                {
                    pin = networkPin;
                    return true;
                }
            }

            return false;
        }

        
        /// <summary>
        /// Attempt to get the lat and long at a network tileset name
        /// </summary>
        public bool TryGetNetworkTilesetLocationByName(string tilesetName, out NetworkLocation? location)
        {
            location = null;

            // Only the name is set because equality compares names only. Because this searches the
            // synced list, a location is found only for tilesets inside the current window.
            var idx = VisibleTileNames.IndexOf(new NetcodeTileStatus()
            {
                tileName = tilesetName
            });
            if (idx < 0)
            {
                return false;
            }

            location = VisibleTileNames[idx].tileLocation;
            return true;
        }

        #endregion

        /// <summary>
        /// Diffs the pin manager's visible tiles against the previous pass. For example, if the
        /// last pass held {A, B} and now {B, C} are visible, C is added to the lookup and list, A
        /// is removed from both, and the baseline becomes {B, C}.
        /// </summary>
        private void MaintainTilesetWindow()
        {
            if (TilesetPinManager.Instance == null || !updateEnabled) return;

            // Sync new tiles in window
            var visibleTiles = TilesetPinManager.Instance.GetVisibleTiles().ToList();
            // Computed before the add loop, so tiles added in this pass cannot be counted as
            // stale.
            var tilesToRemove = _serverVisibleTiles.Except(visibleTiles).ToList();

            foreach (var newTileData in visibleTiles.Except(_serverVisibleTiles).ToList())
            {
                try
                {
                    // Dictionary.Add throws on a name that is already present. The list entry is
                    // added after it, so such a tile is logged and left out of the synced list.
                    _serverTileLookup.Add(newTileData.tilesetName, newTileData);
                    var location = new NetworkLocation()
                    {
                        Latitude = newTileData.LatLonAlt.LatitudeInDegrees,
                        Longitude = newTileData.LatLonAlt.LongitudeInDegrees,
                    };
                    VisibleTileNames.Add(new NetcodeTileStatus()
                    {
                        tileName = newTileData.tilesetName,
                        tileLocation = location,
                        isVisible = TilesetPinManager.Instance.GetTileStatus(newTileData),
                        tileDate = newTileData.modelDate,
                    });
                }
                catch (Exception ex)
                {
                    Logger.Warning(this, $"Got exception building tileset {newTileData.tilesetName}! {ex}");
                }
            }

            foreach (var tileToRemove in tilesToRemove)
            {
                _serverTileLookup.Remove(tileToRemove.tilesetName);
                VisibleTileNames.Remove(new NetcodeTileStatus()
                {
                    tileName = tileToRemove.tilesetName,
                });
            }

            // The baseline is rebuilt from the lookup, not from visibleTiles. Tiles that failed to
            // add stay out of it and are tried again next pass, and metadata written by
            // OnPinMetadataUpdated is what the next diff compares.
            _serverVisibleTiles = _serverTileLookup.Values.ToList();
        }


        #region Logging

        private static Lazy<ILogger> _loggerLazy = new(ZLog.GetLogger<TilesetNetworkManager>);

        private static ILogger Logger => _loggerLazy.Value;

        /// <summary>
        /// Statics can outlive a play session when the domain is not reloaded. Swapping in a new
        /// Lazy makes the next session create its logger afresh.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void OnRuntimeInitializeOnLoadMethod()
        {
            if (_loggerLazy.IsValueCreated)
            {
                _loggerLazy = new Lazy<ILogger>(ZLog.GetLogger<TilesetNetworkManager>);
            }
        }

        #endregion

        public void Init()
        {
        }

        public void CleanUp()
        {
        }

        #region Bindings

        private readonly List<NetcodeTileStatus> _bindingBacking = new();
        public System.Collections.IList BindingList => _bindingBacking;

        #endregion
    }
}

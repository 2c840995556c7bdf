/*
 * Keeps registered tilesets sorted into status collections (awaiting load, currently loading,
 * loaded, hidden) and spawns a pin prefab for each tileset whose geographic bounds intersect the
 * current map view. Init starts a bounds loop that waits for the active map and continues only on
 * the server host. Every second, at a high enough zoom, the loop hands intersecting entries from
 * the awaiting collection to CreateTilesetPrefab. That call moves to the main thread, instantiates
 * the prefab, calls ServerInit, records the pin as loaded and queues a wait that holds it in the
 * loading set until its metadata loads. The first queued wait turns a loading UI event on, and a
 * watcher turns it off once all waits finish. Hide and show move entries between the hidden and
 * awaiting collections and raise status events.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using _Absorber.Core;
using _Absorber.Core.Events.AbsorberUI;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.Managers.Absorber;
using _Absorber.Core.Managers.Session;
using _Absorber.Core.Maps.ModelTiles;
using _Absorber.Core.Network;
using _Absorber.Core.Network.Primatives;
using _Absorber.Core.Utility.Extensions;
using _Absorber.Infrastructure.Managers.Network;
using ActiveMap = _Absorber.Infrastructure.Maps.ActiveMap;
using Cysharp.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Microsoft.Geospatial;
using Microsoft.Maps.Unity;
using UnityEngine;
using UnityEngine.Events;
using ZLogger;
using Debug = UnityEngine.Debug;
using ILogger = Microsoft.Extensions.Logging.ILogger;

namespace _Absorber.Infrastructure.Managers.Map
{
    /// <summary>
    /// Singleton manager that also takes part in the session lifecycle through Init and CleanUp,
    /// which bound the bounds-polling loop.
    /// </summary>
    [AbsLog]
    public class TilesetPinManager : AbsorberManager<TilesetPinManager>, ISessionComponent
    {
        [SerializeField] private GameObject tilesetPinPrefab;
        [SerializeField] private GameObject tilesetLayerPrefab;
        /// <summary>
        /// Linked to destroyCancellationToken in Init, so it is cancelled by CleanUp or by
        /// destruction; it stays null until Init runs.
        /// </summary>
        private CancellationTokenSource _cts;

        /// <summary>
        /// The bounds loop queries only when the map zoom level is at least this value.
        /// </summary>
        const byte MaxZoomForLoad = 10;
        private static Lazy<ILogger> _loggerLazy = new(() => ZLog.GetLogger<TilesetPinManager>());
        private static ILogger Logger => _loggerLazy.Value;
        /// <summary>
        /// Pause in milliseconds between bounds checks in the loop.
        /// </summary>
        const int MsPerQuery = 1000;

        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        static void OnRuntimeInitializeOnLoadMethod()
        {
            // Runs at subsystem registration. If the lazy logger was already created, it is
            // replaced so that the next use fetches a new logger instead of keeping one from
            // earlier static state.
            if (_loggerLazy.IsValueCreated)
                _loggerLazy = new(() => ZLog.GetLogger<TilesetPinManager>());
        }

        
        
        // Data lists
        private readonly List<NetworkedTilesetData> _tilesetData = new();

        /// <summary>
        /// Bounds for every registered tileset, hidden ones included; GetVisibleTiles reads it, and
        /// ShowTileset uses it to requeue a tileset.
        /// </summary>
        private readonly Dictionary<NetworkedTilesetData, GeoBoundingBox>
            _tilesetBoundsCache = new();

        // Tile Status Lists
        /// <summary>
        /// Tilesets awaiting loading
        /// </summary>
        private readonly ConcurrentDictionary<NetworkedTilesetData, GeoBoundingBox>
            _tilesAwaitingLoad = new();

        /// <summary>
        /// Tilesets fully loaded
        /// </summary>
        private readonly Dictionary<NetworkedTilesetData, ITilesetPin> _loadedTilesets = new();

        /// <summary>
        /// Tilesets being spawned
        /// </summary>
        private readonly Dictionary<NetworkedTilesetData, ITilesetPin> _currentlyLoadingTilesets = new();

        /// <summary>
        /// Tilesets that are hidden
        /// </summary>
        private readonly List<NetworkedTilesetData> _hiddenTiles = new();

        // Events
        public Action<ITilesetPin> OnPinAdded;
        /// <summary>
        /// Raised by HideTileset and ShowTileset only, whereas onTileLoadStatusChange is also
        /// raised by AwaitLoadAsync; the requeue branch of ShowTileset raises only this one.
        /// </summary>
        public Action<NetworkedTilesetData, TileLoadStatus> OnTileStatusUpdated;

        /// <summary>
        /// Pending metadata-load waits; when the count reaches one, the loading UI is turned on and
        /// the completion watcher starts.
        /// </summary>
        private readonly List<UniTask> _awaitLoadTasks = new();
        
        public UnityEvent<NetworkedTilesetData, TileLoadStatus> onTileLoadStatusChange = new();


        /// <summary>
        /// Each tileset should be registered once: a second call throws from Dictionary.Add after
        /// the list has already taken the duplicate.
        /// </summary>
        public void RegisterTileset(NetworkedTilesetData tileset, GeoBoundingBox bounds)
        {
            _tilesetData.Add(tileset);
            _tilesetBoundsCache.Add(tileset, bounds);
            
            // Hidden tilesets skip the load queue; ShowTileset requeues them later with the cached
            // bounds.
            if(tileset.hideTileset)
                _hiddenTiles.Add(tileset);
            else
                _tilesAwaitingLoad.TryAdd(tileset, bounds);
        }
        
        /// <summary>
        /// Acts only on pins in the loaded set; it despawns the pin's network object and forgets
        /// it, so a later show must spawn it again.
        /// </summary>
        private void DespawnTileset(NetworkedTilesetData data)
        {
            if (!_loadedTilesets.TryGetValue(data, out ITilesetPin pin))
            {
                Logger.Warning(this, "Attempted to remove an unloaded tileset " + data.tilesetName);
                return;
            }

            pin.OwnerNetworkObject.Despawn(true);
            _loadedTilesets.Remove(data);
        }
        
        // this is for toggling on and off while on the map (client side)
        public void HideTileset(NetworkedTilesetData data)
        {
            // if trying to hide a tileset currently loading, despawn it
            if(GetTileStatus(data) == TileLoadStatus.InProgress)
            {
                // An in-progress pin sits in both the loaded and loading sets, so it can be
                // despawned here. Removing it from the loading set also releases the wait in
                // AwaitLoadAsync, which then returns without raising Shown.
                DespawnTileset(data);
                _currentlyLoadingTilesets.Remove(data);
            }
            
            // A list, so hiding the same tileset twice stores it twice. ShowTileset removes only
            // one copy, so GetTileStatus still reports Hidden afterwards.
            _hiddenTiles.Add(data);
            if (_loadedTilesets.TryGetValue(data, out var pin))
                pin.SetTilesetVisible(false);
            if (_tilesAwaitingLoad.ContainsKey(data)) // Remove it from the load queue if it's awaiting load
                _tilesAwaitingLoad.TryRemove(data, out _);

            onTileLoadStatusChange?.Invoke(data, TileLoadStatus.Hidden);
            OnTileStatusUpdated?.Invoke(data, TileLoadStatus.Hidden);
        }

        /// <summary>
        /// Index follows registration order; an out-of-range index throws.
        /// </summary>
        public void HideTileset(int index) => HideTileset(_tilesetData[index]);

        
        public void ShowTileset(NetworkedTilesetData data)
        {
            if (!_hiddenTiles.Contains(data))
            {
                Logger.Warning(this, "Trying to show a tileset that's not hidden!");
                return;
            }

            // Only a spawned pin can simply be made visible again; otherwise the tileset goes back
            // to the load queue.
            if (_loadedTilesets.TryGetValue(data, out ITilesetPin pin))
            {
                pin.SetTilesetVisible(true);
                if(_hiddenTiles.Contains(data))
                    _hiddenTiles.Remove(data);
              
                onTileLoadStatusChange?.Invoke(data, TileLoadStatus.Shown);
                OnTileStatusUpdated?.Invoke(data, TileLoadStatus.Shown);
            }
            else
            {
                // The tileset stays in the hidden list here, so GetTileStatus keeps reporting
                // Hidden until CreateTilesetPrefabInternal removes it at spawn time.
                _tilesAwaitingLoad.TryAdd(data, _tilesetBoundsCache[data]);
                OnTileStatusUpdated?.Invoke(data, TileLoadStatus.InProgress);
            }

        }

        public void ShowTileset(int index) => ShowTileset(_tilesetData[index]);



        /// <summary>
        /// These return live views over the collections (the ConcurrentDictionary keys excepted),
        /// so enumerating them while the manager changes a Dictionary throws.
        /// </summary>
        public IEnumerable<NetworkedTilesetData> GetTilesetData() => _tilesetData.AsReadOnly();
        public IEnumerable<NetworkedTilesetData> GetTilesAwaitingLoad() => _tilesAwaitingLoad.Keys;
        public IEnumerable<NetworkedTilesetData> GetLoadedTiles() => _loadedTilesets.Keys;
        public IEnumerable<NetworkedTilesetData> GetHiddenTiles() => _hiddenTiles.AsReadOnly();
        public IEnumerable<NetworkedTilesetData> GetCurrentlyLoadingTiles() => _currentlyLoadingTilesets.Keys;
        /// <summary>
        /// Hidden takes precedence. Any other tileset that is not loading reports Shown, including
        /// one still waiting in the queue that was never spawned.
        /// </summary>
        public TileLoadStatus GetTileStatus(NetworkedTilesetData data)
        {
            if (_hiddenTiles.Contains(data)) return TileLoadStatus.Hidden;
            
            bool isInProgress = _currentlyLoadingTilesets.Keys.Contains(data);
            return isInProgress ? TileLoadStatus.InProgress : TileLoadStatus.Shown;
        }

        
        /// <summary>
        /// Fetch visible tileset data
        /// </summary>
        /// <returns></returns>
        public IEnumerable<NetworkedTilesetData> GetVisibleTiles()
        {
            // With no active map, nothing is reported as visible.
            if (ActiveMap.ActiveMap.IsInvalid)
                return new List<NetworkedTilesetData>();

            Vector2 topLeftCoordinates = ActiveMap.ActiveMap.Current.GetTopLeftCoordinates();
            Vector2 bottomRightCoordinates = ActiveMap.ActiveMap.Current.GetBottomRightCoordinates();
            // The box is grown from the two view corners, with x taken as longitude and y as
            // latitude.
            GeoBoundingBoxBuilder builder = new GeoBoundingBoxBuilder();
            builder.Grow(new LatLon(topLeftCoordinates.y, topLeftCoordinates.x));
            builder.Grow(new LatLon(bottomRightCoordinates.y, bottomRightCoordinates.x));
            GeoBoundingBox mapBounds = builder.ToGeoBoundingBox();

            // Filter existing tilesets to see which ones match the current bounds of the tileset
            // Spawn the ones that are within the map bounds
            return _tilesetBoundsCache.Where(kvp => mapBounds.Intersects(kvp.Value)).Select(kvp => kvp.Key);
        }

        /// <summary>
        /// Does nothing until Init has created the token source. The layer prefab is built
        /// unmanaged: it is not tracked in the loaded or loading sets, leaves the hidden list alone
        /// and raises no OnPinAdded.
        /// </summary>
        public async UniTaskVoid CreateLayerTileset(NetworkedTilesetData data)
        {
            if (_cts == null) return;
            await CreateTilesetPrefabInternal(tilesetLayerPrefab, data, false, _cts.Token);
        }

        /// <summary>
        /// Singular Create method intended to be called client side and server side
        /// </summary>
        /// <param name="tileset"></param>
        /// <param name="token"></param>
        private async UniTask CreateTilesetPrefab(NetworkedTilesetData tileset, CancellationToken token = default)
        {
            // A null result means the prefab field was unset; only managed pins raise OnPinAdded.
            var tilesetPin = await CreateTilesetPrefabInternal(tilesetPinPrefab, tileset, true, token);
            if (tilesetPin is null) return;
            OnPinAdded?.Invoke(tilesetPin);
        }

        /// <summary>
        /// Internal method that actually creates the tileset. and does the server side await on load
        /// </summary>
        /// <param name="tilesetPrefab"></param>
        /// <param name="tileset"></param>
        /// <param name="manageLoad"> if we don't manage load then don't put it in the await load lists</param>
        /// <param name="token"></param>
        private async UniTask<ITilesetPin> CreateTilesetPrefabInternal(GameObject tilesetPrefab, NetworkedTilesetData tileset, bool manageLoad = true, CancellationToken token = default)
        {
            ///////////////////////////////////////////////////////////////////////////////////////
            // COMES FROM BACKGROUND THREAD, ENTER SYNCHRONIZATION CONTEXT
            ///////////////////////////////////////////////////////////////////////////////////////
            await UniTask.SwitchToMainThread(token);

            // Checked after the thread switch, because Unity object comparison must run on the
            // main thread.
            if (tilesetPrefab == null) return null;

            // Clears a hidden mark left by ShowTileset's requeue branch, so the spawned tileset no
            // longer reports Hidden.
            if (manageLoad && _hiddenTiles.Contains(tileset))
                _hiddenTiles.Remove(tileset);

            var tilesetObject = Instantiate(tilesetPrefab).GetComponent<ITilesetPin>();
            Logger.Information(this, "Building " + tileset.tilesetName);
            tilesetObject.ServerInit(tileset);
            if (!manageLoad) return tilesetObject;

            // AwaitLoadAsync runs up to its first await right away, so the pin is already in the
            // loading set before the next line. The wait uses destroyCancellationToken, so CleanUp
            // does not cancel it.
            _awaitLoadTasks.Add(AwaitLoadAsync(tilesetObject, destroyCancellationToken));
            // A count of one means no other wait is pending since the last clear, so this call
            // turns the loading UI on and starts the single watcher.
            if (_awaitLoadTasks.Count == 1)
            {
                AbsorberNetworkSingleton<AbsorberUINetworkEventRPC>.Instance.ToggleEvent(EventUIType.ModelTilesetLoading, true);
                AwaitLoadComplete(destroyCancellationToken).Forget();
            }

            // Recorded as loaded immediately, even though it stays in the loading set until its
            // metadata loads.
            _loadedTilesets.Add(tileset, tilesetObject);
            return tilesetObject;
        }

        ///////////////////////////////////////////////////////////////////////////////////////
        // BACKGROUND THREAD
        ///////////////////////////////////////////////////////////////////////////////////////
        #region LoadbyBounds

        /// <summary>
        /// Checks current map bounds every 1000 ms to see if tileset matches 
        /// </summary>
        /// <returns></returns>
        private async UniTaskVoid LoadTilesetsByBounds(CancellationToken token)
        {
            // Both waits are needed: one for a valid, loaded active map and one for that map's own
            // HasMapLoaded flag.
            await UniTask.WaitUntil(() => ActiveMap.ActiveMap.IsValidAndLoaded, PlayerLoopTiming.Update, token);
            await UniTask.WaitUntil(() => ActiveMap.ActiveMap.Current.HasMapLoaded, PlayerLoopTiming.Update, token);

            // Clients stop here, so only the host spawns the networked pins.
            if (!AbsorberNetworkManager.Instance.IsServerHost) return; // Only the server host continues past this point

            await UniTask.NextFrame(token);
            

            // The first pass runs on a pool thread. Delay and WaitWhile below are timed on the
            // Update player loop, so later passes resume from that loop.
            await UniTask.SwitchToThreadPool();
            while (!token.IsCancellationRequested)
            {
                // only execute at zoom level 10 or above, tileset querying is expensive as heck so we'll wait a bit for this
                if (!ActiveMap.ActiveMap.IsInvalid && ActiveMap.ActiveMap.Current.GetZoomLevel() >= MaxZoomForLoad)
                {
                    Vector2 topLeftCoordinates = ActiveMap.ActiveMap.Current.GetTopLeftCoordinates();
                    LatLon tileLatLongTopLeft = new LatLon(topLeftCoordinates.y, topLeftCoordinates.x);
                    Vector2 bottomRightCoordinates = ActiveMap.ActiveMap.Current.GetBottomRightCoordinates();
                    LatLon tileLatLongEnd = new LatLon(bottomRightCoordinates.y, bottomRightCoordinates.x);
                    GeoBoundingBoxBuilder builder = new GeoBoundingBoxBuilder();
                    builder.Grow(tileLatLongTopLeft);
                    builder.Grow(tileLatLongEnd);
                    builder.ToGeoBoundingBox();
                    GeoBoundingBox mapBounds = builder.ToGeoBoundingBox();
                    // Matches are collected and removed after the pass so that the queue is not
                    // changed while it is scanned.
                    List<NetworkedTilesetData> removalList = new List<NetworkedTilesetData>(_tilesAwaitingLoad.Count);
                    try
                    {
                        // ToArray takes a snapshot, so TryAdd or TryRemove calls from ShowTileset
                        // or HideTileset cannot break this enumeration.
                        foreach (var kvp in _tilesAwaitingLoad.ToArray())
                        {
                            if (mapBounds.Intersects(kvp.Value))
                            {
                                // Each creation runs on its own and moves itself to the main
                                // thread; the loop does not wait for it.
                                CreateTilesetPrefab(kvp.Key, token).Forget();  // take from the await queue and spawn in the prefab
                                removalList.Add(kvp.Key);
                            }
                        }
                        removalList.ForEach(x => _tilesAwaitingLoad.Remove(x, out _)); // clean up
                    }
                    catch (Exception e)
                    {
                       // Logging is moved to the main thread; the queue keeps whatever entries
                       // were not removed, so they are retried on the next pass.
                       AsyncUtils.RunOnMainThread(() => Logger.Error(this, $"Failed to load tilesets. Original size: {_tilesAwaitingLoad.Count}\n: {e}"));
                    }
                }
                // The true argument ignores Time.timeScale, so the interval holds even when time
                // is scaled or paused.
                await UniTask.Delay(MsPerQuery, true, PlayerLoopTiming.Update, token);
                if(token.IsCancellationRequested)
                    return;

                // no reason to query if we're zooming or panning around, it'll be wayyyy off anyway. Additionally,
                // performing a map query while map is being animated is really rough, so wait until it's done
                await UniTask.WaitWhile(() => !ActiveMap.ActiveMap.IsInvalid && ActiveMap.ActiveMap.Renderer.IsMapAnimating, PlayerLoopTiming.Update, token);
            }
        }

        #endregion
        
        /// <summary>
        /// Fetch pin by matching tileset data
        /// </summary>
        /// <param name="data"></param>
        /// <param name="pin"></param>
        /// <returns></returns>
        public bool GetPinByMetadata(NetworkedTilesetData data, out ITilesetPin pin)
        {
            // A linear search by Equals over the loaded pins only; tilesets that are queued or
            // hidden are not found.
            var kvp = _loadedTilesets.FirstOrDefault(x => x.Key.Equals(data));
            pin = kvp.Value;
            // FirstOrDefault yields a default pair when nothing matches, so success is judged by
            // comparing the pair's key with the default value.
            return !kvp.Key.Equals(default(NetworkedTilesetData));
        }
        

        public void Init()
        {
            // Must run before CreateLayerTileset can build anything, and it starts the bounds
            // loop.
            _cts = CancellationTokenSource.CreateLinkedTokenSource(destroyCancellationToken);
            LoadTilesetsByBounds(_cts.Token).Forget();
        }

        /// <summary>
        /// Stops the bounds loop and cancels future layer builds; metadata waits already queued
        /// continue until they finish or the object is destroyed.
        /// </summary>
        public void CleanUp() => _cts?.Cancel();
        
        private async UniTask AwaitLoadAsync(ITilesetPin pin, CancellationToken token = default)
        {
            _currentlyLoadingTilesets.Add(pin.PinMetadata, pin);
            // This InProgress status goes only to the UnityEvent; OnTileStatusUpdated is not
            // raised here.
            onTileLoadStatusChange?.Invoke(pin.PinMetadata, TileLoadStatus.InProgress);
            // If cancelled, the entry stays in the loading set and no Shown status is raised. A pin
            // hidden while loading is despawned and its entry removed, which also ends the wait.
            await UniTask.WaitUntil(() => !_currentlyLoadingTilesets.ContainsValue(pin) || pin.IsMetadataLoaded, PlayerLoopTiming.Update, token);
            // The pin left the loading set through HideTileset, so no Shown status is raised.
            if (!_currentlyLoadingTilesets.ContainsValue(pin)) return;
            _currentlyLoadingTilesets.Remove(pin.PinMetadata);
            onTileLoadStatusChange?.Invoke(pin.PinMetadata, TileLoadStatus.Shown);
        }

        /// <summary>
        /// Loops because waits can be added while a batch is pending. For example, with two tasks,
        /// the first batch takes both and awaited becomes 2. If a third task arrives meanwhile, the
        /// count is 3, so a second batch of one is awaited, and then the loop ends at 3.
        /// </summary>
        private async UniTask AwaitLoadComplete(CancellationToken token = default)
        {
            int awaited = 0;
            while (awaited < _awaitLoadTasks.Count)
            {
                var batch = _awaitLoadTasks.Skip(awaited).ToArray();
                awaited = _awaitLoadTasks.Count;
                await UniTask.WhenAll(batch);
            }
            // Clearing resets the count, so the next creation sees a count of one and turns the
            // loading UI on again.
            _awaitLoadTasks.Clear();
            AbsorberNetworkSingleton<AbsorberUINetworkEventRPC>.Instance.ToggleEvent(EventUIType.ModelTilesetLoading, false);
        }
        
        /// <summary>
        /// Stored as a byte, with Hidden as 0, Shown as 1 and InProgress as 2.
        /// </summary>
        public enum TileLoadStatus : byte
        {
            Hidden,
            Shown,
            InProgress
        }
    }
}

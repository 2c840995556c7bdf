/*
 * Keeps a network-replicated list of named favorite places, exposes it as an ICollection, stores
 * it in a data store keyed by place name, and mirrors it as map pins on every peer that is not
 * running headless. Each mutating method only sends a server RPC. The server edits the
 * NetworkList, the change replicates, and each peer's list-change handler relays the event and
 * reconciles its pins. On spawn the server waits for services, takes the data store and loads the
 * saved places. Count, Contains and enumeration read the local replica, so a client sees its own
 * edit only after replication brings it back.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Cysharp.Threading.Tasks;
using Unity.Netcode;
using UnityEngine;
using UnityEngine.Serialization;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.Maps.Locations;
using _Absorber.Core.Network;
using _Absorber.Core.Network.MapLocatable;
using _Absorber.Core.Network.Primatives;
using _Absorber.Core.Services.Definition;
using _Absorber.Core.Submodules.Primitives;
using _Absorber.Core.Testing;
using _Absorber.Infrastructure.Managers.ApplicationSettings;
using _Absorber.Infrastructure.Managers.MapLocatables;
using _Absorber.Infrastructure.Managers.MapLocatables.Factory.Abstract;
using _Absorber.Infrastructure.Managers.MapLocatables.Locatable;
using _Absorber.Infrastructure.Managers.Network.Render;
using _Absorber.Infrastructure.Managers.Scenes;
using _Absorber.Infrastructure.Services.DataStore;
using _Absorber.Infrastructure.Services.Provider;
using _Absorber.Infrastructure.UI.ContextMenu;
using ILogger = Microsoft.Extensions.Logging.ILogger;

namespace _Absorber.Infrastructure.Managers.Network.FavoritePlaces
{
    [AbsLog]
    public class FavoritePlacesManager : AbsorberNetworkSingleton<FavoritePlacesManager>, ICollection<NamedLocation>
    {
        /// <summary>
        /// Raised on each peer for every replicated change event of the list, before the pins are
        /// updated, including on headless peers.
        /// </summary>
        public event Action<NetworkListEvent<NamedLocation>> OnListChanged;
        
        /// <summary>
        /// Option group opened when a favorite pin is right-clicked; it receives the clicked
        /// location.
        /// </summary>
        [FormerlySerializedAs("_contextOptions")] 
        [SerializeField] private ContextOptionGroup contextOptions;
        /// <summary>
        /// Pin blueprint; when null, UpdateLocatablePins does nothing and no favorite pins are ever
        /// shown.
        /// </summary>
        [SerializeField] private MapLocatableFactoryBlueprint blueprint;
        
        
        /// <summary>
        /// Written only by the server RPC handlers; clients hold a replicated copy and change it
        /// only by sending RPCs.
        /// </summary>
        private readonly NetworkList<NamedLocation> _sharedLocations = new();
        /// <summary>
        /// Per-peer map from each listed place to the pin built for it; UpdateLocatablePins keeps
        /// it in step with the network list.
        /// </summary>
        private readonly Dictionary<NamedLocation, _Absorber.Infrastructure.Managers.MapLocatables.Locatable.MapLocatable> _favoritePins = new();
        
        /// <summary>
        /// Set only on the server after services load; stays null on clients and if the first
        /// registered data store is not a DataStoreService, in which case load and save log an
        /// error and removals skip storage.
        /// </summary>
        private DataStoreService _dataStore;
        /// <summary>
        /// Gates saving only: removals, clears and loads still touch the data store when set.
        /// </summary>
        private bool _ioDisabled;
        
        /// <summary>
        /// Local replica count, so after Add on a client it stays the same until the server's
        /// change replicates.
        /// </summary>
        public int Count => _sharedLocations.Count;
        
        public bool IsReadOnly => false;
        
        private static Lazy<ILogger> _loggerLazy = new (() => ZLog.GetLogger<FavoritePlacesManager>());
        private static ILogger Logger => _loggerLazy.Value;
        
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
        private static void OnRuntimeInitializeOnLoadMethod()
        {
            // Static fields can outlive a play session, so an already created logger is dropped
            // and a fresh one is fetched lazily for the new run.
            if(_loggerLazy.IsValueCreated) _loggerLazy = new (() => ZLog.GetLogger<FavoritePlacesManager>());
        }

        // ----- Lifecycle -----

        public override void Awake()
        {
            base.Awake();
            // Persistence is turned off when the module flags lack the Persistence bit.
            var flags = ApplicationSettingsManager.Instance.GetModuleFlags();
            if((flags & ModuleFlags.Persistence) == 0)
            {
                _ioDisabled = true;
            }
        }
        
        public override void OnNetworkSpawn()
        {
            base.OnNetworkSpawn();
            // Started before subscribing so pins for places already in the replica are built; the
            // method itself waits until spawned and the scene is ready.
            if (!PlatformUtils.IsRunningHeadless) UpdateLocatablePins().Forget();
            // Subscribed on every peer, headless ones included, so OnListChanged subscribers are
            // always relayed.
            _sharedLocations.OnListChanged += SharedLocationsOnOnListChanged;
            if (!IsServer) return;
            
            OnNetworkSpawnAsync(despawnCancellationToken).Forget();
            return;

            async UniTaskVoid OnNetworkSpawnAsync(System.Threading.CancellationToken token)
            {
                // The data store is looked up only after all services are loaded; despawning
                // cancels the wait through the token.
                await ServicesLoader.AwaitServicesLoaded(token);
                
                _dataStore = ServiceLocator
                    .GetByType<DataStoreDefinition>()
                    .FirstOrDefault() as DataStoreService;

                // Called directly rather than through the RPC because this already runs on the
                // server.
                LoadPlaces_ServerRpc_Async().Forget();
            }
        }
        
        public override void OnNetworkDespawn()
        {
            base.OnNetworkDespawn();
            if (!PlatformUtils.IsRunningHeadless) _sharedLocations.OnListChanged -= SharedLocationsOnOnListChanged;
        }

        private void SharedLocationsOnOnListChanged(NetworkListEvent<NamedLocation> evt)
        {
            // Relay to subscribers
            OnListChanged?.Invoke(evt);
            
            // Abort non-client context locatable updates
            if (PlatformUtils.IsRunningHeadless) return;
            
            // Update locatable state
            UpdateLocatablePins().Forget();
        }
        
        /// <summary>
        /// Call SavePlaces_ServerRpc on the server to save favorite places.
        /// </summary>
        public void SavePlaces()
        {
            SavePlaces_ServerRpc();
        }

        public bool TryGetFavoritePin(NamedLocation location, out _Absorber.Infrastructure.Managers.MapLocatables.Locatable.MapLocatable locatable) => _favoritePins.TryGetValue(location, out locatable);

        /// <summary>
        /// Call LoadPlaces_ServerRPC on the server to load favorite places.
        /// </summary>
        public void LoadPlaces()
        {
            LoadPlaces_ServerRpc();
        }

        /// <summary>
        /// Call Add_ServerRpc on the server to save a favorite place.
        /// </summary>
        /// <param name="item"></param>
        public void Add(NamedLocation item)
        {
            Add_ServerRpc(item);
        }

        /// <summary>
        /// Overrides sends an Add_ServerRPC and a Remove_ServerRPC to the server.
        /// </summary>
        /// <param name="item"></param>
        public void AddOrOverride(NamedLocation item)
        {
            AddOrOverride_ServerRpc(item);
        }

        /// <summary>
        /// Iterates over the underlying network list to see if it contains an item.
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public bool Contains(NamedLocation item)
        {
            return ToList().Contains(item);
        }

        /// <summary>
        /// Copies all the locations in the network list to the given array.
        /// </summary>
        /// <param name="array"></param>
        /// <param name="arrayIndex"></param>
        public void CopyTo(NamedLocation[] array, int arrayIndex)
        {
            ToList().CopyTo(array, arrayIndex);
        }

        /// <summary>
        /// Sends a Remove_ServerRPC
        /// </summary>
        /// <param name="item"></param>
        public bool Remove(NamedLocation item)
        {
            Remove_ServerRPC(item);
            return true;
        }

        /// <summary>
        /// Sends an UpdateLocation_ServerRPC
        /// </summary>
        /// <param name="oldLocation"></param>
        /// <param name="newLocation"></param>
        public void UpdateLocation(NamedLocation oldLocation, NamedLocation newLocation)
        {
            UpdateLocation_ServerRpc(oldLocation, newLocation);
        }

        /// <summary>
        /// Returns the underlying network list as an IEnumerator.
        /// </summary>
        /// <returns></returns>
        public IEnumerator<NamedLocation> GetEnumerator()
        {
            return _sharedLocations.GetEnumerator();
        }


        /// <summary>
        /// Sends a Clear_ServerRPC
        /// </summary>
        public void Clear()
        {
            Clear_ServerRpc();
        }

        // ---- Incoming Server RPCs ----

        private async UniTaskVoid SavePlaces_ServerRpc_Async()
        {

            // A save with persistence off is a silent no-op, logged at trace level.
            if (_ioDisabled)
            {
                Logger.Trace(this, "SavePlaces was called with IO disabled");
                return;
            }
            
            if (_dataStore == null)
            {
                Logger.Error(this, "Attempted to SaveFavoritePlaces on a null DataStore!");
                return;
            }
            
            Logger.Debug(this, "Writing Favorite Places to file...");

            // One write is issued per place, keyed by its name, so two places sharing a name write
            // to the same stored entry. Stored entries for places no longer in the list are not
            // removed here.
            var tasks = new List<UniTask>();
            for (var i = 0; i < _sharedLocations.Count; i++)
            {
                var item = _sharedLocations[i];
                var task = _dataStore.AddNetworkItem(item, item.Name.ToString());
                tasks.Add(task);
            }
            
            // All writes run concurrently; the method ends once every one has completed.
            await UniTask.WhenAll(tasks);
        }
        
        private async UniTaskVoid LoadPlaces_ServerRpc_Async()
        {
            
            if (_dataStore == null)
            {
                Logger.Error(this, "Attempted to Load Favorite Places on a null datastore!");
                return;
            }

            Logger.Debug(this, "Loading favorite places from the Datastore!");
            // A null result from the data store is treated as a failed deserialize and leaves the
            // list untouched.
            var places = (await _dataStore.GetAllNetworkItems<NamedLocation>())?.ToList();
            if (places == null)
            {
                Logger.Error(this, "Could not deserialize favorite places!");
                return;
            }
            
            Logger.Debug(this, $"Loaded {places.Count} favorite places");

            // The list is replaced only when the counts differ. For example, 3 stored and 3 listed
            // changes nothing even if the contents differ, while 3 stored and 2 listed clears the
            // list and adds all 3.
            if(places.Count != _sharedLocations.Count)
            {
                if (_sharedLocations.Count == 0)
                {
                    Logger.Debug(this, $"Loading {places.Count} shared locations from datastore");
                }
                else
                {
                    Logger.Debug(this, $"Found a difference in place count ({places.Count} loaded, but expected {_sharedLocations.Count}), reloading favorite places");
                    _sharedLocations.Clear();
                }
                
                // With an empty list the places are appended without clearing; each Add replicates
                // as its own change event.
                places.ForEach(x => _sharedLocations.Add(x));
            }
        }

        private async UniTask AddOrOverride_ServerRpc_Async(NamedLocation item)
        {
            // The existing entry is found with the list's own equality, and only an equal entry is
            // replaced.
            if (_sharedLocations.Contains(item))
            {
                // Awaiting the removal lets the stored entry's deletion finish before the add
                // saves the place again under the same name, so the deletion cannot land after the
                // save and erase it.
                await Remove_ServerRpc_Async(item);
            }
            
            // The re-added place goes to the end of the list, not back to its old position.
            Add_ServerRpc(item);
        }
        
        private async UniTask Remove_ServerRpc_Async(NamedLocation item)
        {
            Logger.Debug(this, $"Got remove request with value {item.Name}");
            _sharedLocations.ResetDirty();
            // Only the first equal entry is removed; storage is touched only if something was
            // removed.
            if (_sharedLocations.Remove(item))
            {
                Logger.Debug(this, $"Found entry {item} in list, removing");
                
                // With no data store the removal still happens in the shared list; only the stored
                // entry is left alone.
                var task = _dataStore?.RemoveNetworkItem<NamedLocation>(item.Name.ToString()) ?? UniTask.CompletedTask;
                await task;
            }
        }

        /// <summary>
        /// DeferLocal true means a call made on the server itself is deferred rather than run at
        /// once, so these handlers never run inside the caller's frame on a host.
        /// </summary>
        [Rpc(SendTo.Server, DeferLocal = true)]
        private void SavePlaces_ServerRpc()
        {
            SavePlaces_ServerRpc_Async().Forget();
        }
        
        /// <summary>
        /// Not deferred, so a load requested on the server runs immediately.
        /// </summary>
        [Rpc(SendTo.Server, DeferLocal = false)]
        private void LoadPlaces_ServerRpc()
        {
            LoadPlaces_ServerRpc_Async().Forget();
        }

        [Rpc(SendTo.Server, DeferLocal = true)]
        private void Add_ServerRpc(NamedLocation item)
        {
            Logger.Trace(this, $"Got add request {item.Name}");
            this._sharedLocations.ResetDirty();
            // Duplicates are not checked, so adding an equal place twice gives two list entries
            // and two pins keyed by the same dictionary entry.
            _sharedLocations.Add(item);

            // The whole list is saved after each add, not just the new place.
            SavePlaces_ServerRpc_Async().Forget();
            // Switches on the favorites render layer so the newly added pin is visible.
            RenderLayerManager.Instance.SetLayerOn("favorites");
        }
        
        [Rpc(SendTo.Server, DeferLocal = true)]
        private void AddOrOverride_ServerRpc(NamedLocation item)
        {
            AddOrOverride_ServerRpc_Async(item).Forget();
        }

        [Rpc(SendTo.Server, DeferLocal = true)]
        private void Clear_ServerRpc()
        {
            _sharedLocations.ResetDirty();
            // Stored entries are deleted too, so a later load does not bring the cleared places
            // back.
            foreach (var item in _sharedLocations)
                _dataStore?.RemoveNetworkItem<NamedLocation>(item.Name.ToString()).Forget();
            _sharedLocations.Clear();
            // Clearing then saves an empty list, which writes nothing.
            SavePlaces();
        }
        
        [Rpc(SendTo.Server, DeferLocal = true)]
        private void Remove_ServerRPC(NamedLocation item)
        {
            Remove_ServerRpc_Async(item).Forget();
        }
        
        [Rpc(SendTo.Server, DeferLocal = true)]
        private void UpdateLocation_ServerRpc(NamedLocation oldLocation, NamedLocation newLocation)
        {
            Logger.Debug(this, $"Got update request with value {oldLocation} to value {newLocation}");
            _sharedLocations.ResetDirty();
            // IndexOf uses the list's equality; an unknown old location makes the update a silent
            // no-op.
            var index = _sharedLocations.IndexOf(oldLocation);
            if (index <= -1) return;
                
            Logger.Debug(this, $"Found entry {oldLocation} in list, replacing with {newLocation}");
            // Set replaces in place, so the place keeps its position in the list.
            _sharedLocations.Set(index, newLocation);
            // Places are stored under their name, so a renamed place's old entry is deleted;
            // else a later load brings it back beside the new one.
            if (oldLocation.Name.ToString() != newLocation.Name.ToString())
                _dataStore?.RemoveNetworkItem<NamedLocation>(oldLocation.Name.ToString()).Forget();
            SavePlaces();
        }


        IEnumerator IEnumerable.GetEnumerator()
        {
            return _sharedLocations.GetEnumerator();
        }
        
        // -- Utils --
        private List<NamedLocation> ToList()
        {
            // Copies the replica element by element into a new list; Contains and CopyTo call
            // this, so each call allocates a fresh copy.
            var result = new List<NamedLocation>();
            for (var i = 0; i < _sharedLocations.Count; i++)
            {
                result.Add(_sharedLocations[i]);
            }
            
            return result;
        }
        
        private async UniTaskVoid UpdateLocatablePins()
        {
            if(blueprint != null)
            {
                // Pins are Unity objects, so all work after this point runs on the main thread.
                await UniTask.SwitchToMainThread();
                // Despawning cancels the wait through the token, and the check after it returns
                // early in that case.
                await UniTask.WaitUntil(() => IsSpawned && SceneTransitionManager.Instance.IsSceneReady(), cancellationToken: despawnCancellationToken);
                if (despawnCancellationToken.IsCancellationRequested) return;

                // -- Delete pins that are going away --
                var newLocations = _sharedLocations.Except(_favoritePins.Keys, NamedLocationTrueEqualityComparer.Default).ToList();
                // Both sets are computed before any change, using the strict comparer. For
                // example, list [A, B] with pins for B and C gives new [A] and remove [C]. The
                // code after the waits has no await, so overlapping runs each diff the state as it
                // is then.
                var pinsToRemove = _favoritePins.Keys.Except(_sharedLocations, NamedLocationTrueEqualityComparer.Default).ToList();
                
                for (var i = 0; i < pinsToRemove.Count(); i++)
                {
                    var loc = pinsToRemove.ElementAt(i);
                    // A pin that is not a UniversalMapLocatable is logged as critical and not
                    // destroyed, but its entry is still dropped from the map.
                    var locatable = _favoritePins[loc] as UniversalMapLocatable;
                    
                    if (locatable != null)
                    {
                        MapLocatableManager.Instance.DestroyMapLocatable(locatable);
                    }
                    else
                    {
                        Logger.Critical(this, "Bad map locatable created!");
                    }

                    _favoritePins.Remove(loc);
                }
                    
                // -- Create pins for new items
                foreach (var namedLocation in newLocations)
                {
                    // The pin is placed at the place's latitude and longitude; the name only
                    // labels the object.
                    var location = new Location { Latitude = namedLocation.Latitude, Longitude = namedLocation.Longitude };
                    var locatable = MapLocatableFactory.Instance.BuildLocatable(blueprint, location, $"{namedLocation.Name} thumbtack");
                    // A pin the factory fails to build is skipped and not recorded, so the next
                    // update tries to build it again.
                    if (locatable == null) continue;

                    // Naming and the context action wait until the pin is fully built; the handler
                    // captures this loop iteration's place and pin.
                    locatable.OnFullyBuilt += OnLocatableBuilt;
                    void OnLocatableBuilt()
                    {
                        locatable.LocatableProperties.UpdateValueOfProperty(new MapLocatableNameProperty{Name = namedLocation.Name.ToString()});
                        // Non-networked blueprints do not raise the properties-updated event
                        // themselves, so it is invoked here for the name to apply.
                        if(!locatable.baseBlueprint.IsNetworkedBlueprint) 
                            locatable.LocatableProperties.OnPropertiesUpdated?.Invoke();
                        
                        // A right-click opens the context options for this pin's place.
                        locatable.OnContextAction += () => OnRightClicked(namedLocation);
                    }

                    // Recorded at once, before the build finishes, so a later update does not
                    // create a second pin for the same place.
                    _favoritePins.Add(namedLocation, locatable);
                    // The pin's cached value holds the place it represents.
                    locatable.GetOrCreateMapLocatableCachedValue<NamedLocation>().LastKnownValue = namedLocation;
                }
            }
        }

        /// <summary>
        /// Function that is called when right clicking a locatable.
        /// Calls a context menu for adding as a waypoint or adding to/removing from/updating favorite routes
        /// </summary>
        /// <param name="namedLocation"></param>
        private void OnRightClicked(NamedLocation namedLocation)
        {
            // Opens the configured options group for the clicked place as the only active group.
            contextOptions.ActivateExclusiveContextOptionsGroup(namedLocation);
        }
    }
}

/*
 * Keeps a registry of network-spawned feature collections keyed by layer id, with a second map of
 * per-layer flags that decide how each collection is treated. On spawn, the server empties both
 * maps and creates a persistent default collection. It also starts an asynchronous load that waits
 * for services and the active map, then creates one collection for each named feature collection
 * that the external and static vector layer services return. Collections from dynamic services
 * also get a requester that keeps them updated. Any client can ask the server through RPCs to
 * create, clear or destroy a collection. Despawn tears down the collections and stops all
 * requesters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.Maps.Features;
using _Absorber.Core.Maps.Features.Network;
using _Absorber.Core.Network;
using _Absorber.Core.Services.Definition;
using _Absorber.Core.Utility;
using _Absorber.Core.Utility.Extensions;
using _Absorber.Infrastructure.Maps.ActiveMap;
using _Absorber.Infrastructure.Maps.Services.Abstract;
using _Absorber.Infrastructure.Network.FeatureCollections.Utils;
using _Absorber.Infrastructure.Services.Provider;
using Cysharp.Threading.Tasks;
using Microsoft.Extensions.Logging;
using ILogger = Microsoft.Extensions.Logging.ILogger;
using Unity.Netcode;
using UnityEngine;

namespace _Absorber.Infrastructure.Network.FeatureCollections
{
    [AbsLog]
    public class NetworkFeatureCollectionManager : AbsorberNetworkSingleton<NetworkFeatureCollectionManager>
    {
        /// <summary>
        /// Byte-backed bit flags, stored per layer in _layerFlags; a layer with no entry there
        /// behaves as if it had no flags.
        /// </summary>
        [Flags]
        [Serializable]
        public enum FeatureCollectionFlags : byte
        {
            None = 0,

            /// <summary>
            /// Determines if the collection is only cleared instead of destroyed
            /// </summary>
            Persistant = 1 << 0,

            /// <summary>
            /// In DestroyFeatureCollection_ServerRpc this flag overrides Persistant, so a
            /// persistent read-only collection is despawned instead of cleared.
            /// </summary>
            ReadOnly = 1 << 1,

            /// <summary>
            /// Determines if the feature collection is rendered in menus and displayed in the local layer list
            /// </summary>
            HideInMenu = 1 << 2,

            /// <summary>
            /// Determines if the collection is kept updated by a requester
            /// </summary>
            Dynamic = 1 << 3,

            /// <summary>
            /// Determines if the collection can be enabled or disabled from the layer menu
            /// </summary>
            EditMode = 1 << 4
        }

        /// <summary>
        /// Created on first use and reset by OnRuntimeInitializeOnLoadMethod so a new play session
        /// gets a fresh logger.
        /// </summary>
        private static Lazy<ILogger> _loggerLazy = new Lazy<ILogger>(() => ZLog.GetLogger<NetworkFeatureCollectionManager>());

        [SerializeField] private NetworkFeatureCollection collectionPrefab;

        /// <summary>
        /// Keyed by the collection's own LayerId and filled only by CreateFeatureCollection, so
        /// every collection the server spawns appears here.
        /// </summary>
        private NetworkDictionary<ulong, NetworkBehaviourReference<NetworkFeatureCollection>> _layerLookup;
        /// <summary>
        /// Only the default collection and loaded collections with non-None flags get an entry;
        /// collections created through the RPC have none.
        /// </summary>
        private NetworkDictionary<ulong, FeatureCollectionFlags> _layerFlags;

        /// <summary>
        /// Set only on the server in OnNetworkSpawn, so on clients it stays null and
        /// GetDefaultCollection falls back to the first lookup entry.
        /// </summary>
        private ulong? _defaultCollectionId;

        /// <summary>
        /// Server only: Tracks requesters for each feature collection
        /// </summary>
        private readonly Dictionary<NetworkFeatureCollection, NetworkFeatureCollectionRequester> _requestersServerOnly = new();

        public override void Awake()
        {
            base.Awake();
            // Both maps are created here so they exist before OnNetworkSpawn uses them, and they
            // are disposed in OnDestroy.
            _layerLookup = new NetworkDictionary<ulong, NetworkBehaviourReference<NetworkFeatureCollection>>();
            _layerFlags = new NetworkDictionary<ulong, FeatureCollectionFlags>();
        }

        public override void OnNetworkSpawn()
        {
            base.OnNetworkSpawn();
            if (!IsServer) return;

            // Clearing first drops any entries left over from an earlier spawn of this singleton
            // before new collections are added.
            _layerFlags.Clear();
            _layerLookup.Clear();

            // Not awaited; the despawn token stops the service loading if the manager despawns
            // while it is still waiting.
            LoadFromServices(despawnCancellationToken).Forget();

            var defaultCollection = CreateFeatureCollection(startInitialized: true);
            if (!defaultCollection) return;

            // The default collection is marked Persistant in both the manager's map and on the
            // collection itself, so destroying it only clears its features.
            _layerFlags.Add(defaultCollection.LayerId, FeatureCollectionFlags.Persistant);
            defaultCollection.SetFeatureCollectionFlags_ServerOnly(FeatureCollectionFlags.Persistant);
            _defaultCollectionId = defaultCollection.LayerId;
        }

        public override void OnNetworkDespawn()
        {
            if (!IsServer) return;
            // Despawns every collection whose reference still resolves and is still spawned; the
            // maps themselves are only emptied on the next server spawn.
            foreach (NetworkBehaviourReference<NetworkFeatureCollection> collection in _layerLookup.Values)
            {
                if (!collection.TryGet(out NetworkFeatureCollection nfc)) continue;
                if (!nfc.IsSpawned) continue;
                nfc.NetworkObject.Despawn();
            }

            foreach (NetworkFeatureCollectionRequester requester in _requestersServerOnly.Values)
            {
                requester.Stop();
            }
            _requestersServerOnly.Clear();
            base.OnNetworkDespawn();
        }

        public override void OnDestroy()
        {
            // The network dictionaries hold resources that are released here, after the object has
            // left the network.
            _layerFlags.Dispose();
            _layerLookup.Dispose();
        }

        /// <summary>
        /// If a default id is stored and still in the lookup, its collection is returned, or null
        /// if the reference no longer resolves. If the id is missing or its entry was removed, the
        /// id is dropped for good and the first collection in the lookup is returned instead.
        /// </summary>
        public NetworkFeatureCollection GetDefaultCollection()
        {
            if (_layerLookup.Count == 0) return null;

            if (_defaultCollectionId.HasValue && _layerLookup.TryGetValue(_defaultCollectionId.Value, out NetworkBehaviourReference<NetworkFeatureCollection> defaultNetworkLayer))
            {
                if (defaultNetworkLayer.TryGet(out NetworkFeatureCollection result))
                {
                    return result;
                }
                return null;
            }

            _defaultCollectionId = null;
            NetworkBehaviourReference<NetworkFeatureCollection> fallback = _layerLookup.Values.First();
            return fallback.TryGet(out NetworkFeatureCollection fallbackResult) ? fallbackResult : null;
        }

        /// <summary>
        /// Determines if the feature collection is only cleared instead of destroyed
        /// </summary>
        public bool IsNetworkFeatureCollectionPersistent(ulong layerId) =>
            GetNetworkFeatureFlags(layerId, FeatureCollectionFlags.Persistant);

        /// <summary>
        /// Determines if the feature collection is read-only
        /// </summary>
        public bool IsNetworkFeatureCollectionReadOnly(ulong layerId) =>
            GetNetworkFeatureFlags(layerId, FeatureCollectionFlags.ReadOnly);

        /// <summary>
        /// Determines if the feature collection is rendered in menus and displayed in the local layer list
        /// </summary>
        public bool IsNetworkFeatureCollectionHiddenInMenus(ulong layerId) =>
            GetNetworkFeatureFlags(layerId, FeatureCollectionFlags.HideInMenu);

        /// <summary>
        /// Determines if the collection is kept updated by a requester
        /// </summary>
        public bool IsNetworkFeatureCollectionDynamic(ulong layerId) =>
            GetNetworkFeatureFlags(layerId, FeatureCollectionFlags.Dynamic);

        /// <summary>
        /// Tests one flag against the stored value. For example, a service layer stored as
        /// Persistant|ReadOnly (1|2 = 3) reports ReadOnly true and Dynamic false. Unknown layer ids
        /// always give false.
        /// </summary>
        private bool GetNetworkFeatureFlags(ulong layerId, FeatureCollectionFlags flags) =>
            _layerFlags.TryGetValue(layerId, out FeatureCollectionFlags layerFlag) && layerFlag.HasFlag(flags);

        /// <summary>
        /// Returns null when the id is unknown or its reference no longer resolves to a live
        /// behaviour.
        /// </summary>
        public NetworkFeatureCollection GetFeatureCollection(ulong netId)
        {
            return _layerLookup.TryGetValue(netId, out NetworkBehaviourReference<NetworkFeatureCollection> networkLayer)
                   && networkLayer.TryGet(out NetworkFeatureCollection layer) ? layer : null;
        }

        /// <summary>
        /// Creates a new feature collection on the server with the given name and starts downloading its features
        /// </summary>
        [Rpc(SendTo.Server, RequireOwnership = false)]
        public void CreateEmptyFeatureCollection_ServerRpc(string layerName = "default")
        {
            // No flags are recorded for this collection, so a later destroy request despawns it
            // rather than clearing it.
            CreateFeatureCollection(layerName, startInitialized: true);
        }

        /// <summary>
        /// Creates a collection on the server and loads its features from the given collection
        /// </summary>
        private void LoadFeatureCollection_ServerOnly(DynamicFeatureCollection collection, string layerName = "default", FeatureCollectionFlags flags = FeatureCollectionFlags.None)
        {
            // Wraps an already-finished collection in a promise so that both overloads share one
            // loading path.
            var task = UniTask.FromResult(collection);
            LoadFeatureCollection_ServerOnly(new UniPromise<DynamicFeatureCollection>(() => task), layerName, flags);
        }

        private void LoadFeatureCollection_ServerOnly(UniPromise<DynamicFeatureCollection> collectionTask, string layerName = "default", FeatureCollectionFlags flags = FeatureCollectionFlags.None)
        {
            if (!IsServer)
            {
                Logger.Error(this, "Only the server can setup a collection");
                return;
            }

            NetworkFeatureCollection featureCollection = CreateFeatureCollection();
            if (!featureCollection) return;

            // The name is applied by the promise load after CreateFeatureCollection has renamed
            // the collection to an empty string.
            featureCollection.LoadFeatureCollectionPromise_ServerOnly(collectionTask, layerName);
            featureCollection.SetFeatureCollectionFlags_ServerOnly(flags);

            // With None flags nothing is added to _layerFlags, and the flag getters then report
            // false for this layer.
            if (flags == FeatureCollectionFlags.None || !featureCollection) return;

            _layerFlags.Add(featureCollection.LayerId, flags);

            // Only collections flagged Dynamic get a requester.
            if (flags.HasFlag(FeatureCollectionFlags.Dynamic))
            {
                RegisterCollectionForRequesterUpdates(featureCollection);
            }
        }

        /// <summary>
        /// Removes all position data and features. Does not despawn the collection
        /// </summary>
        [Rpc(SendTo.Server, RequireOwnership = false)]
        public void ClearFeatureCollection_ServerRpc(ulong netId)
        {
            // An unknown id or a reference that no longer resolves is silently ignored.
            if (_layerLookup.TryGetValue(netId, out NetworkBehaviourReference<NetworkFeatureCollection> networkLayer)
                && networkLayer.TryGet(out NetworkFeatureCollection layer))
            {
                layer.ClearFeatureCollection_ServerOnly();
            }
        }

        /// <summary>
        /// If Persistant and not ReadOnly then the feature collection is cleared. Otherwise it's despawned
        /// </summary>
        [Rpc(SendTo.Server, RequireOwnership = false)]
        public void DestroyFeatureCollection_ServerRpc(ulong netId)
        {
            if (!IsServer)
            {
                Logger.Error(this, "Only the server can destroy a collection");
                return;
            }

            if (!_layerLookup.TryGetValue(netId, out NetworkBehaviourReference<NetworkFeatureCollection> networkLayer) || !networkLayer.TryGet(out NetworkFeatureCollection layer))
            {
                return;
            }

            // Example outcomes: the default collection (Persistant) is cleared and kept. Service
            // collections (Persistant|ReadOnly) and RPC-created ones (no flags) are removed from
            // both maps and despawned.
            if (IsNetworkFeatureCollectionPersistent(layer.LayerId) && !IsNetworkFeatureCollectionReadOnly(layer.LayerId))
            {
                layer.ClearFeatureCollection_ServerOnly();
            }
            else
            {
                _layerLookup.Remove(netId);
                _layerFlags.Remove(netId);
                layer.NetworkObject.Despawn();
            }

            // Runs in both branches, so a cleared persistent collection also stops being refreshed
            // by its requester.
            if (_requestersServerOnly.Remove(layer, out var requester))
            {
                requester.Stop();
            }
        }

        private NetworkFeatureCollection CreateFeatureCollection(string layerName = "", bool startInitialized = false)
        {
            if (!IsServer)
            {
                Logger.Error(this, "Only the server can setup a collection");
                return null;
            }

            // The pool is tried first, and a fresh instance of the prefab is created only if the
            // pool returns no object.
            NetworkObject spawnedCollection = NetworkObjectPool.Singleton.GetNetworkObject(collectionPrefab.gameObject, Vector3.zero, Quaternion.identity);
            NetworkFeatureCollection collection = spawnedCollection
                ? spawnedCollection.GetComponent<NetworkFeatureCollection>()
                : Instantiate(collectionPrefab);

            // Spawned with destroyWithScene false, so the collection survives scene changes until
            // it is despawned explicitly.
            collection.NetworkObject.Spawn(false);

            // LayerId is read after spawning; the indexer overwrites any existing entry with the
            // same id.
            _layerLookup[collection.LayerId] = collection;
            collection.RenameFeatureCollection(layerName);

            // Only the default collection and RPC-created collections download immediately; loaded
            // collections take their features from a promise instead.
            if (startInitialized)
            {
                collection.DownloadFeatures();
            }

            return collection;
        }

        /// <summary>
        /// Loads static and externally imported collections for downloading
        /// </summary>
        private async UniTaskVoid LoadFromServices(CancellationToken token)
        {
            // Cancellation during either wait does not throw, so the token check below is what
            // stops the method.
            await ServicesLoader.AwaitServicesLoaded(token).SuppressCancellationThrow();
            await UniTask.WaitUntil(() => ActiveMap.IsValidAndLoaded, cancellationToken: token).SuppressCancellationThrow();
            if (token.IsCancellationRequested) return;

            IEnumerable<IVectorLayerFeature> externalLayerService = ServiceLocator.GetByType<ExternalVectorLayerDefinition>().Cast<IVectorLayerFeature>();
            IEnumerable<IVectorLayerFeature> staticLayerServices = ServiceLocator.GetByType<StaticVectorLayerDefinition>().Cast<IVectorLayerFeature>();

            // All services are queried concurrently, and the external token can end the wait even
            // if a service ignores cancellation.
            await UniTask.WhenAll(
                    externalLayerService.Concat(staticLayerServices).Select(service => LoadFromService(service, token))
                .ToList())
                .AttachExternalCancellation(token);
        }

        private async UniTask LoadFromService(IVectorLayerFeature service, CancellationToken token)
        {
            // Null services are skipped, so one missing definition does not stop the others from
            // loading.
            if (service == null) return;

            List<IExternalVectorLayerProvider.NamedFeatureCollection> namedFeatureCollections = await service.GetFeatures(token);
            if (token.IsCancellationRequested) return;

            foreach (IExternalVectorLayerProvider.NamedFeatureCollection namedFeatureCollection in namedFeatureCollections)
            {
                UniPromise<DynamicFeatureCollection> promise = namedFeatureCollection.GetFeatureCollectionPromise();
                // Every service collection is Persistant|ReadOnly, which makes destroy despawn it.
                // A dynamic service adds Dynamic, giving 1|2|8 = 11.
                FeatureCollectionFlags sharedFlags = FeatureCollectionFlags.Persistant | FeatureCollectionFlags.ReadOnly;

                if (service.IsDynamic)
                {
                    sharedFlags |= FeatureCollectionFlags.Dynamic;
                }

                LoadFeatureCollection_ServerOnly(promise, namedFeatureCollection.Name, sharedFlags);
            }
        }

        /// <summary>
        /// Registers a collection for automatic updates by a requester
        /// </summary>
        private void RegisterCollectionForRequesterUpdates(NetworkFeatureCollection collection)
        {
            // The requester is stored under its collection so that despawn and destroy can find it
            // and stop it.
            var requester = new NetworkFeatureCollectionRequester(collection);
            _requestersServerOnly[collection] = requester;
            requester.Start();
        }

        /// <summary>
        /// SubsystemRegistration runs at the start of each play session, so a logger cached in a
        /// previous session is replaced even when static state survives between sessions.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void OnRuntimeInitializeOnLoadMethod()
        {
            if (_loggerLazy.IsValueCreated) _loggerLazy = new Lazy<ILogger>(ZLog.GetLogger<NetworkFeatureCollectionManager>);
        }

        private static ILogger Logger => _loggerLazy.Value;
    }
}

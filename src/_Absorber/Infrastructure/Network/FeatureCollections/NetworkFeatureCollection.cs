/*
 * Keeps a set of map features in sync across a networked session. The server holds the
 * authoritative feature list in a publisher channel that it flushes once per network tick. Every
 * instance, the server included, reads that list through a subscriber on the same channel id,
 * along with a replicated per-feature visibility dictionary. Callers send every change as a server
 * RPC, and the server applies it to the publisher list and the visibility map together. A whole
 * collection comes from a promise stored on the server; it is resolved on the thread pool and then
 * merged by diffing it against the local collection. Every call assumes the object is spawned,
 * since the channels and the RPC targets only exist between spawn and despawn.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using _Absorber.Core.ObjectPool.Abstract;
using _Absorber.Core.Extensions;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.Maps.Features.Network;
using _Absorber.Core.Network.Utils;
using _Absorber.Core.Singleton;
using _Absorber.Core.Utility.Extensions;
using _Absorber.Infrastructure.Maps.GeoJson.DynamicFeatures;
using _Absorber.Infrastructure.Network.FeatureCollections.NetworkFeatureCoordination;
using Cysharp.Threading.Tasks;
using Microsoft.Extensions.Logging;
using ILogger = Microsoft.Extensions.Logging.ILogger;
using Unity.Collections;
using Unity.Netcode;
using UnityEngine;
using ZLinq;
using ZLogger;

namespace _Absorber.Infrastructure.Network.FeatureCollections
{
    [AbsLog]
    public partial class NetworkFeatureCollection : AbsNetworkBehaviour, IKillable
    {
        /// <summary>
        /// Shared by all instances. It decides which features count as the same when the merge
        /// takes set differences, so it controls what counts as added, removed or already present.
        /// </summary>
        private static readonly DynamicFeatureSortedComparer DynamicFeatureComparer = new();
        private static Lazy<ILogger> _loggerLazy = new (ZLog.GetLogger<NetworkFeatureCollection>);

        private static ILogger Logger => _loggerLazy.Value;

        /// <summary>
        /// Runs at subsystem registration, so when static state survives between play sessions a
        /// logger created in the previous session is dropped. The lazy is only rebuilt if it was
        /// already used.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void OnRuntimeInitializeOnLoadMethod()
        {
            if (!_loggerLazy.IsValueCreated) return;
            _loggerLazy = new Lazy<ILogger>(ZLog.GetLogger<NetworkFeatureCollection>);
        }
        
        /// <summary>
        /// The server sets this from NetworkObjectId cast to ushort, which keeps only the low 16
        /// bits: for example, id 70000 becomes 4464. It is replicated so that clients build their
        /// subscriber on the same channel.
        /// </summary>
        private readonly NetworkVariable<ushort> _channelId = new (default);
        /// <summary>
        /// Entries are added and removed together with publisher list entries, so a key exists only
        /// for a feature that is currently published.
        /// </summary>
        private readonly NetworkDictionary<DynamicFeatureId, bool> _networkFeatureVisibility = new();
        private const string LayerDefaultName = "Default Layer";

        private readonly NetworkVariable<NetworkFeatureCollectionManager.FeatureCollectionFlags> _featureFlags = new (
            NetworkFeatureCollectionManager.FeatureCollectionFlags.None,
            NetworkVariableReadPermission.Everyone,
            NetworkVariableWritePermission.Server);

        /// <summary>
        /// The local collection. The merge diffs against it, and the removal RPC looks features up
        /// in it by id.
        /// </summary>
        private readonly DynamicFeatureCollection _featureCollection = new ();

        private readonly NetworkVariable<FixedString64Bytes> _collectionName = new NetworkVariable<FixedString64Bytes>(LayerDefaultName,
            NetworkVariableReadPermission.Everyone,
            NetworkVariableWritePermission.Server);

        /// <summary>
        /// Created only on the server. The subscriber below exists on every instance.
        /// </summary>
        private NetworkFeatureCollectionChannelPublisher? _publishChannel;
        private NetworkFeatureCollectionChannelSubscriber? _clientChannel;

        // doesn't get auto sent when loaded in late.
        public string LayerName { get; private set; } = LayerDefaultName;

        public Action<DynamicFeature>? OnFeatureUpdated;

        public Action<NetworkListEvent<NativeFeature>>? OnFeatureCollectionAction;

        private readonly NetworkVariable<bool> _isInitialized =
            new(false, NetworkVariableReadPermission.Everyone, NetworkVariableWritePermission.Server);

        private readonly NetworkVariable<bool> _isDisabled = new(false,
            NetworkVariableReadPermission.Everyone,
            NetworkVariableWritePermission.Server);

        /// <summary>
        /// Set by LoadFeatureCollectionPromise_ServerOnly. The started flag stops a second download
        /// from resolving the same promise while one is in progress.
        /// </summary>
        private UniPromise<DynamicFeatureCollection>? _featureCollectionLoadPromise;
        private bool _featureCollectionPromiseStarted;

        public event IKillable.KillHandler? OnKill;
        public GameObject OwnerObject => gameObject;

        /// <summary>
        /// An empty visibility dictionary contains neither value, so an enabled collection with no
        /// features counts as both fully hidden and fully visible.
        /// </summary>
        public bool IsFullyHidden => IsDisabled || !VisibilityContainsUtility(_networkFeatureVisibility, true);
        public bool IsFullyVisible => !IsDisabled && !VisibilityContainsUtility(_networkFeatureVisibility, false);

        public bool IsDisabled => !IsSpawned || _isDisabled.Value;
        public bool IsInitialized => IsSpawned && _isInitialized.Value;

        /// <summary>
        /// Visibility given to newly added features. It is false only when spawned, the flags equal
        /// Dynamic exactly (not just include it), and the collection is fully hidden. For example,
        /// a Dynamic collection whose features are all hidden, or that has none yet, adds new
        /// features as hidden.
        /// </summary>
        private bool DefaultFeatureVisibility => !IsSpawned || LayerFlags != NetworkFeatureCollectionManager.FeatureCollectionFlags.Dynamic || !IsFullyHidden;

        public IList<DynamicFeature> FeatureCollection => _featureCollection.Values;
        public ulong LayerId => NetworkObjectId;

        public NetworkFeatureCollectionManager.FeatureCollectionFlags LayerFlags =>
            IsSpawned
                ? _featureFlags.Value
                : NetworkFeatureCollectionManager.FeatureCollectionFlags.None;


        /// <summary>
        /// On the server, replicated state is reset to its defaults before the channels are built,
        /// and the channel id is written before the subscriber below reads it. On clients the
        /// replicated id has already arrived by spawn.
        /// </summary>
        public override void OnNetworkSpawn()
        {
            base.OnNetworkSpawn();

            DynamicFeatureObjectManager.Instance.RegisterFeatureCollection(this);

            if (IsServer)
            {
                _networkFeatureVisibility.Clear();
                _isInitialized.Value = false;
                _featureFlags.Value = default;
                _isDisabled.Value = false;

                _channelId.Value = (ushort)NetworkObjectId;
                _publishChannel = new NetworkFeatureCollectionChannelPublisher(_channelId.Value);
                NetworkManager.Singleton.NetworkTickSystem.Tick += OnNetworkTick;
            }

            // every instance has a subscriber
            _clientChannel = new NetworkFeatureCollectionChannelSubscriber(NetworkManager.Singleton.LocalClientId,
                _channelId.Value);
            _clientChannel.OnListChanged += OnBackingListChanged;
            _networkFeatureVisibility.OnDictionaryChanged += OnFeatureVisibilityChanged;

            _collectionName.OnValueChanged += OnNameChanged;
            // OnValueChanged only fires for later changes, so the current replicated name is
            // applied by hand.
            OnNameChanged(LayerName, _collectionName.Value);
        }

        /// <summary>
        /// Listeners are told about the kill before the handlers are removed and the channels are
        /// disposed.
        /// </summary>
        public override void OnNetworkDespawn()
        {
            base.OnNetworkDespawn();

            OnKill?.Invoke(this);

            _clientChannel!.OnListChanged -= OnBackingListChanged;
            _networkFeatureVisibility.OnDictionaryChanged -= OnFeatureVisibilityChanged;
            _collectionName.OnValueChanged -= OnNameChanged;

            DynamicFeatureObjectManager.Instance.RemoveFeatureCollection(this);

            _clientChannel!.Dispose();
            _publishChannel?.Dispose();

            // The null checks allow for the network manager or its tick system already being torn
            // down during shutdown.
            if (IsServer && NetworkManager.Singleton != null && NetworkManager.Singleton.NetworkTickSystem != null)
            {
                NetworkManager.Singleton.NetworkTickSystem.Tick -= OnNetworkTick;
            }
        }

        private void OnNetworkTick()
        {
            // send stuff off once per network tick
            _publishChannel?.PublishSingleTick();
        }

        public void SetFeatureCollectionFlags_ServerOnly(NetworkFeatureCollectionManager.FeatureCollectionFlags flags)
        {
            if (!IsServer)
            {
                Logger.Error(this, "Only the server can set a collections flags");
                return;
            }

            _featureFlags.Value = flags;
        }

        /// <summary>
        /// Only stores the name and the promise. Nothing downloads until DownloadFeatures or
        /// UpdateFeatures sends the download RPC.
        /// </summary>
        public void LoadFeatureCollectionPromise_ServerOnly(UniPromise<DynamicFeatureCollection> collectionTask,
            string layerName = "default")
        {
            if (!IsServer)
            {
                Logger.Error(this, "Only the server can load a full collection");
                return;
            }

            _collectionName.Value = layerName;
            _featureCollectionLoadPromise = collectionTask;
        }

        public bool DoesCollectionHaveFlag(NetworkFeatureCollectionManager.FeatureCollectionFlags flag)
        {
            if (!IsSpawned) return false;
            return _featureFlags.Value.HasFlag(flag);
        }

        /// <summary>
        /// Add and update share one RPC, which inserts the feature if it is unknown and otherwise
        /// replaces it in place.
        /// </summary>
        public void AddFeatureEntry(DynamicFeature feature) =>
            UpdateFeatureEntry_ServerRpc(feature.Feature);

        public void UpdateFeatureEntry(DynamicFeature feature) =>
            UpdateFeatureEntry_ServerRpc(feature.Feature);

        public void RemoveFeatureEntry(DynamicFeature feature) =>
            RemoveFeatureEntry_ServerRpc(feature.Id);

        public void RenameFeatureCollection(string newName) =>
            RenameLayer_ServerRpc(newName);

        public void ChangeFeatureVisibility(DynamicFeatureId feature, bool isVisible) =>
            ChangeFeatureVisibility_ServerRpc(feature, isVisible);

        public void ChangeFeatureCollectionVisibility(bool isVisible) => ChangeCollectionVisible_ServerRpc(isVisible);

        /// <summary>
        /// Returns null for an id with no entry, so an unknown feature can be told apart from a
        /// hidden one.
        /// </summary>
        public bool? GetFeatureVisibility(DynamicFeatureId id) =>
            _networkFeatureVisibility.TryGetValue(id, out var value) ? value : null;

        public DynamicFeature? GetDynamicFeatureById(DynamicFeatureId id) => _featureCollection.GetFeatureById(id);

        /// <summary>
        /// Both this and UpdateFeatures reach the same server download. The initialized check reads
        /// the caller's replicated copy, so this one only runs before initialization and
        /// UpdateFeatures only after it.
        /// </summary>
        public void DownloadFeatures()
        {
            if (_isInitialized.Value) return;
            DownloadFeatureCollectionFromTask_ServerRpc();
        }

        public void UpdateFeatures()
        {
            if (!_isInitialized.Value) return;
            DownloadFeatureCollectionFromTask_ServerRpc();
        }

        public void SetFeatureCollectionDisabledStatus(bool isDisabled)
        {
            if (!_isInitialized.Value) return;
            // Uses HasFlag, so flag sets that include Dynamic also pass, unlike the exact
            // comparison in DefaultFeatureVisibility.
            if (!_featureFlags.Value.HasFlag(NetworkFeatureCollectionManager.FeatureCollectionFlags.Dynamic))
            {
                Logger.Error(this,
                    $"Invalid attempt to set the disabled state of {LayerName}. Only Dynamic collections can be disabled/enabled!");
                return;
            }

            SetFeatureCollectionDisabledStatus_ServerRpc(isDisabled);
        }

        public void ClearFeatureCollection_ServerOnly()
        {
            if (!IsServer)
            {
                Logger.Error(this, "Only the server can clear a collection");
                return;
            }

            // Returning early when both are empty avoids marking the networked collections as
            // changed for nothing.
            if (_publishChannel!.Count == 0 && _networkFeatureVisibility.Count == 0) return;

            _publishChannel.Clear();
            _networkFeatureVisibility.Clear();
        }

        [Rpc(SendTo.Server, RequireOwnership = false, DeferLocal = true)]
        private void ChangeFeatureVisibility_ServerRpc(DynamicFeatureId id, bool isVisible)
        {
            // Unknown ids are ignored, so a visibility request can never create an entry for a
            // feature that is not in the list.
            if (_networkFeatureVisibility.ContainsKey(id))
            {
                _networkFeatureVisibility[id] = isVisible;
            }
        }

        [Rpc(SendTo.Server, RequireOwnership = false, DeferLocal = false)]
        private void RenameLayer_ServerRpc(string? newName)
        {
            // Null or whitespace names fall back to the default layer name.
            _collectionName.Value =
                string.IsNullOrWhiteSpace(newName)
                    ? LayerDefaultName
                    : newName;
        }

        [Rpc(SendTo.Server, RequireOwnership = false, DeferLocal = true)]
        private void UpdateFeatureEntry_ServerRpc(NativeFeature feature)
        {
            // Finding the feature decides the case: not found means append it and give it the
            // default visibility; found means overwrite that slot and keep its current visibility.
            var index = _publishChannel!.IndexOf(feature);
            if (index < 0)
            {
                _publishChannel.Add(feature);
                _networkFeatureVisibility[feature.FeatureId] = DefaultFeatureVisibility;
                return;
            }

            if (index < _publishChannel.Count)
            {
                _publishChannel[index] = feature;
                return;
            }

            // im not sure how this would happen...
            // race condition most likely
            throw new IndexOutOfRangeException(
                "UpdateFeatureEntry rpc returned an index out of range! Check for a race condition");
        }

        [Rpc(SendTo.Server, RequireOwnership = false, DeferLocal = true)]
        private void RemoveFeatureEntry_ServerRpc(DynamicFeatureId id)
        {
            // The id is resolved through the local collection first, because the publisher list is
            // searched by feature rather than by id. If either lookup misses, nothing changes.
            var feature = _featureCollection.GetFeatureById(id);
            if (feature == null) return;

            var index = _publishChannel!.IndexOf(feature.Feature);
            if (index < 0) return;

            _publishChannel.RemoveAt(index);
            _networkFeatureVisibility.Remove(id);
        }

        /// <summary>
        /// Fire and forget, tied to the despawn token so the download stops once the object
        /// despawns.
        /// </summary>
        [Rpc(SendTo.Server, RequireOwnership = false, DeferLocal = false)]
        private void DownloadFeatureCollectionFromTask_ServerRpc() => DownloadFeatureCollectionFromTask_ServerAsync(despawnCancellationToken).Forget();

        private async UniTask DownloadFeatureCollectionFromTask_ServerAsync(CancellationToken token)
        {
            // With no promise there is nothing to fetch, so the collection is just marked as
            // initialized.
            if (_featureCollectionLoadPromise == null)
            {
                _isInitialized.Value = true;
                return;
            }

            if (_featureCollectionPromiseStarted) return;
            _featureCollectionPromiseStarted = true;

            DynamicFeatureCollection? collection;
            // Disposing this awaitable in the outer finally returns to the main thread before any
            // network variable is touched, on every path, including after an error.
            var mainThreadAfterAsync = UniTask.ReturnToMainThread();
            try
            {
                await UniTask.SwitchToThreadPool();
                
                try
                {
                    // The promise is only re-run if it is not pending, so a download that is still
                    // running gets awaited rather than restarted.
                    if (_featureCollectionLoadPromise.GetStatus() != UniTaskStatus.Pending)
                    {
                        // cache, downloaded with a new task.
                        _featureCollectionLoadPromise.Reset();
                    }

                    (_, collection) = await _featureCollectionLoadPromise.Resolve()
                        .AttachExternalCancellation(token)
                        .SuppressCancellationThrow();
                }
                catch (Exception e)
                {
                    // The error is logged on the main thread because this code still runs on the
                    // thread pool at that point.
                    AsyncUtils.RunOnMainThread(() =>
                    {
                        Logger.Error(this, $"Exception downloading feature collection for {LayerName}! {e}");
                    });

                    return;
                }
                finally
                {
                    // Cleared on both success and failure, so a later Update or Download can try
                    // again.
                    _featureCollectionPromiseStarted = false;
                }
            }
            finally
            {
                await mainThreadAfterAsync.DisposeAsync();
            }

            // After cancellation the object is despawning, so no replicated state is changed.
            if (token.IsCancellationRequested) return;
            // Initialization is marked even when the download yields nothing, so callers switch
            // from DownloadFeatures to UpdateFeatures.
            if (!_isInitialized.Value) _isInitialized.Value = true;

            if (collection == null)
            {
                Logger.Error(this, "Could not download feature collection for " + LayerName);
                return;
            }

            MergeNewFeatureCollection(collection);
        }

        /// <summary>
        /// Diffs the downloaded collection against the local one. For example, if the current
        /// features are {A,B} and the new ones are {B,C}, then A is removed, C is added, and the
        /// new copy of B is disposed because an equal feature is already held. The pooled arrays go
        /// back to the pool when the method exits.
        /// </summary>
        private void MergeNewFeatureCollection(DynamicFeatureCollection newCollection)
        {
            using var added = newCollection.AsValueEnumerable().Except(_featureCollection.AsValueEnumerable(),
                DynamicFeatureComparer).Distinct(DynamicFeatureComparer).ToArrayPool();
            using var removed = _featureCollection.AsValueEnumerable().Except(newCollection.AsValueEnumerable(),
                DynamicFeatureComparer).ToArrayPool();

            // removed is first, as it re-uses used capacity
            foreach (var (_, value) in removed.Span)
            {
                var feature = value.Feature;

                var index = _publishChannel!.IndexOf(feature);
                // A feature in the local collection but not in the publisher list is logged and
                // skipped, and the rest of the merge carries on.
                if (index < 0)
                {
                    Logger.Error(this,
                        $"Tried to remove an element that doesn't exist from collection {_collectionName.Value}");
                    continue;
                }

                _publishChannel.RemoveAt(index);
                _networkFeatureVisibility.Remove(value.Id);
            }

            foreach (var (_, feature) in added.Span)
            {
                _publishChannel!.Add(feature.Feature);
                _networkFeatureVisibility[feature.Id] = DefaultFeatureVisibility;
            }

            // What is left is the incoming features that equal ones already held. They are
            // disposed because only the added ones are kept.
            foreach (var (_, duplicate) in newCollection.AsValueEnumerable()
                         .Except(added.AsValueEnumerable(), DynamicFeatureComparer)
                         .Except(removed.AsValueEnumerable(), DynamicFeatureComparer))
                duplicate.Dispose();
        }

        /// <summary>
        /// Both handlers pass the despawn token to their async overloads, so the work started by a
        /// change event stops when the object despawns.
        /// </summary>
        private void OnBackingListChanged(NetworkListEvent<NativeFeature> changeEvent) =>
            OnBackingListChanged(changeEvent, despawnCancellationToken).Forget();

        private void OnFeatureVisibilityChanged(NetworkDictionaryEvent<DynamicFeatureId, bool> changeEvent) =>
            OnFeatureVisibilityChanged(changeEvent, despawnCancellationToken).Forget();

        /// <summary>
        /// Also called at spawn with LayerName as the previous value. Besides updating the
        /// registry, it renames the GameObject so the layer can be found by name.
        /// </summary>
        private void OnNameChanged(FixedString64Bytes previousValue, FixedString64Bytes newValue)
        {
            LayerName = newValue.ToString();
            DynamicFeatureObjectManager.Instance.UpdateFeatureCollection(this);
            gameObject.name = $"NetworkFeatureCollection: {newValue}";
        }


        [Rpc(SendTo.Server, RequireOwnership = false, DeferLocal = false)]
        private void ChangeCollectionVisible_ServerRpc(bool isVisible)
        {
            // Only existing keys are updated, and each assignment raises its own dictionary change
            // event.
            foreach (var key in _networkFeatureVisibility.Keys.AsValueEnumerable()) _networkFeatureVisibility[key] = isVisible;
        }


        [Rpc(SendTo.Server, RequireOwnership = false, DeferLocal = false)]
        private void SetFeatureCollectionDisabledStatus_ServerRpc(bool isDisabled)
        {
            _isDisabled.Value = isDisabled;
            // Disabling also clears the published features and the visibility map. Enabling leaves
            // them empty.
            if (isDisabled) ClearFeatureCollection_ServerOnly();
        }

        /// <summary>
        /// A linear scan over the values that returns false for an empty dictionary.
        /// </summary>
        private static bool VisibilityContainsUtility(NetworkDictionary<DynamicFeatureId, bool> list,
            bool valueToCheck)
        {
            foreach (var isVisible in list.Values)
                if (isVisible == valueToCheck)
                    return true;

            return false;
        }

        private record struct FeatureVisibilityEntry(DynamicFeatureId id, bool isVisible) : INetworkSerializable
        {
            /// <summary>
            /// The positional members are properties, which cannot be passed by ref. Each one is
            /// copied to a local, serialized, and written back, which works for both reading and
            /// writing.
            /// </summary>
            public void NetworkSerialize<T>(BufferSerializer<T> serializer) where T : IReaderWriter
            {
                var featureId = id;
                featureId.NetworkSerialize(serializer);
                id = featureId;

                var visible = isVisible;
                serializer.SerializeValue(ref visible);
                isVisible = visible;
            }
        }
    }
}

/*
 * Wraps a data-store provider chosen by the definition and exposes typed add, get, remove, list
 * and pruning calls, each of which checks the item type before passing the call to that provider.
 * The base class supplies Definition, LayerProvider and State. GetProvider builds the provider and
 * ties its state changes to State, and InitializeService ties disposal of the provider to the
 * cancellation token. The extension class stores network-serializable values by wrapping them in
 * NetworkDataStoreItem, so those calls go through the same type check and can succeed only on the
 * server.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading;
using _Absorber.Infrastructure.Maps.Services.Abstract;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.Maps.Tiles.Texture;
using _Absorber.Core.Services.Abstract;
using _Absorber.Core.Services.DataStore.Abstract;
using _Absorber.Core.Services.DataStore.Impl;
using _Absorber.Core.Services.Definition;
using Cysharp.Threading.Tasks;
using JetBrains.Annotations;
using ZLogger;

namespace _Absorber.Infrastructure.Services.DataStore
{
    [AbsLog]
    [UsedImplicitly]
    public class DataStoreService : ProviderLayerService<DataStoreDefinition, IDataStoreProvider, DataStoreProvider>
    {
        public override UniTask InitializeService(DataStoreDefinition definition, CancellationToken token = default)
        {
            UniTask initializeService = base.InitializeService(definition, token);
            // The lambda reads LayerProvider when the token is cancelled, so whichever provider is
            // current at that moment is disposed, and nothing happens if none exists.
            token.Register(() => LayerProvider?.Dispose());
            // The base task is returned as is, so awaiting this method waits for the base
            // initialization itself.
            return initializeService;
        }

        protected override IDataStoreProvider GetProvider(DataStoreProvider providerType)
        {
            IDataStoreProvider dataStoreProvider = providerType.GetProvider(Definition);
            // A provider that cannot be built is logged and handed back as null rather than
            // throwing.
            if (dataStoreProvider is null)
            {
                Logger.ZLogWarning($"Failed to get {providerType} provider for {nameof(DataStoreService)}");
                return null;
            }

            // Every provider state change is copied onto this service's State, so anything
            // watching the service sees the provider's state.
            dataStoreProvider.StateChanged += state => State = state;

            return dataStoreProvider;
        }

        public void SetPruningStateForType<T>(bool doPruning) where T : IDataStoreItem, new()
        {
            ValidateNetworkType<T>();

            LayerProvider.SetPruningStateForType<T>(doPruning);
        }

        public UniTask AddItem<T>(T item) where T : IDataStoreItem, new()
        {
            ValidateNetworkType<T>();

            return LayerProvider.AddItem(item);
        }

        public UniTask<T> GetItem<T>(string key) where T : IDataStoreItem, new()
        {
            ValidateNetworkType<T>();

            return LayerProvider.GetItem<T>(key);
        }

        public UniTask RemoveItem<T>(string key) where T : IDataStoreItem, new()
        {
            ValidateNetworkType<T>();

            return LayerProvider.RemoveItem<T>(key);
        }

        public UniTask<IEnumerable<T>> GetAllItems<T>() where T : IDataStoreItem, new()
        {
            ValidateNetworkType<T>();

            return LayerProvider.GetAllItems<T>();
        }

        public UniTask<IEnumerable<T>> GetAllItems<T>(Expression<Func<T, bool>> predicate) where T : IDataStoreItem, new()
        {
            ValidateNetworkType<T>();

            return LayerProvider.GetAllItems(predicate);
        }

        /// <summary>
        /// Disposes the current provider but leaves the reference in place, and does nothing when
        /// no provider exists.
        /// </summary>
        public void CloseConnection()
        {
            LayerProvider?.Dispose();
        }

        /// <summary>
        /// On the server this passes for every type. On a client it throws for NetworkDataStoreItem
        /// itself or any subclass of it, so only the server can add, read, list, remove or set
        /// pruning for such items.
        /// </summary>
        private static void ValidateNetworkType<T>() where T : IDataStoreItem, new()
        {
            if (Unity.Netcode.NetworkManager.Singleton.IsServer)
                return;

            if (typeof(T).IsSubclassOf(typeof(NetworkDataStoreItem)) || typeof(T).IsEquivalentTo(typeof(NetworkDataStoreItem)))
                throw new Exception("Client tried to save a network only item to the datastore!");
        }

        #region Logger

        private static Microsoft.Extensions.Logging.ILogger Logger => _loggerLazy.Value;
        private static System.Lazy<Microsoft.Extensions.Logging.ILogger> _loggerLazy = new(ZLog.GetLogger<DataStoreService>);

        [UnityEngine.RuntimeInitializeOnLoadMethod(UnityEngine.RuntimeInitializeLoadType.BeforeSceneLoad)]
        private static void OnRuntimeInitializeOnLoadMethod()
        {
            // If the logger has somehow managed to get a setup before the Start Up app, recreate it
            if (_loggerLazy.IsValueCreated)
                _loggerLazy = new System.Lazy<Microsoft.Extensions.Logging.ILogger>(ZLog.GetLogger<DataStoreService>);
        }
        #endregion
    }

    public static class DataStoreServiceExtensions
    {
        public static UniTask AddNetworkItem<T>(this DataStoreService dataStore, T item, string cacheKey, int bufferSize = 1024) where T : Unity.Netcode.INetworkSerializable, new()
        {
            // Because the stored type is NetworkDataStoreItem, the type check in AddItem throws
            // here on any client.
            NetworkDataStoreItem dataStoreItem = DataStoreItemExtensions.GetDataStoreItem(item, cacheKey, bufferSize);

            return dataStore.AddItem(dataStoreItem);
        }

        public static async UniTask<T> GetNetworkItem<T>(this DataStoreService dataStore, string cacheKey) where T : Unity.Netcode.INetworkSerializable, new()
        {
            // The key must match the one derived when the value was stored. A missing item yields
            // default(T), which is null for reference types.
            string key = DataStoreItemExtensions.GenerateCacheKey<T>(cacheKey);
            NetworkDataStoreItem item = await dataStore.GetItem<NetworkDataStoreItem>(key);

            return item is not null ? DataStoreItemExtensions.ReadDataStoreItem<T>(item) : default;
        }

        public static UniTask RemoveNetworkItem<T>(this DataStoreService dataStore, string cacheKey) where T : Unity.Netcode.INetworkSerializable, new()
        {
            string key = DataStoreItemExtensions.GenerateCacheKey<T>(cacheKey);
            return dataStore.RemoveItem<NetworkDataStoreItem>(key);
        }

        public static async UniTask<IEnumerable<T>> GetAllNetworkItems<T>(this DataStoreService dataStore) where T : Unity.Netcode.INetworkSerializable, new()
        {
            // Stored NetworkDataStoreItem entries are filtered with a predicate built for T, and
            // each match is then read back as T. The Select is lazy, so reading happens when the
            // result is enumerated.
            var searchPredicate = DataStoreItemExtensions.GenerateSearchPredicate<T>();
            var items = await dataStore.GetAllItems(searchPredicate);

            return items.Select(DataStoreItemExtensions.ReadDataStoreItem<T>);
        }
    }
}

/*
 * Provides cached model tile data for a layer through a provider built from the layer's
 * Definition. GetProvider builds that provider. When none is available it logs a warning and
 * yields null; otherwise it makes the service's State follow the state the provider reports.
 * GetModelTileCacheAsync streams the provider's cached tileset data only while that State is
 * Ready.
 */
using System;
using Cysharp.Threading.Tasks;
using JetBrains.Annotations;
using System.Threading;
using _Absorber.Core.Maps.ModelTiles;
using _Absorber.Core.Network.Primatives;
using _Absorber.Core.Services.Abstract;
using _Absorber.Core.Services.Definition;
using _Absorber.Infrastructure.Maps.Services.Abstract;
using _Absorber.Infrastructure.Services;
using Microsoft.Extensions.Logging;
using ZLogger;
using _Absorber.Core.Extensions.Logging;

namespace _Absorber.Infrastructure.Maps.Services
{
    [AbsLog("")]
    [UsedImplicitly]
    public class ModelTileLayerService : ProviderLayerService<ModelTileLayerDefinition, IModelTileProvider, ModelTileProvider>, IModelTileLayerService
    {
        protected override IModelTileProvider GetProvider(ModelTileProvider providerType)
        {
            var provider = providerType.GetProvider(Definition);
            // With no provider, no StateChanged handler is attached, so nothing here moves State
            // toward Ready.
            if (provider == null)
            {
                Logger.ZLogWarning($"Failed to get {providerType} provider for {nameof(ModelTileLayerService)}");
                return null;
            }
            
            // Each provider state change overwrites State, which in turn gates
            // GetModelTileCacheAsync.
            provider.StateChanged += state => State = state;
            return provider;
        }

        /// <inheritdoc />
        public IUniTaskAsyncEnumerable<NetworkedTilesetData?> GetModelTileCacheAsync(CancellationToken externalToken)
        {
            // Returns a null enumerable, not an empty one, when not Ready or when there is no
            // provider, so callers must check before iterating.
            if (State != ServiceState.Ready) return null;
            return LayerProvider?.GetModelTileCacheAsync(externalToken);
        }

        #region Logging
        private static Microsoft.Extensions.Logging.ILogger Logger => _loggerLazy.Value;

        private static Lazy<Microsoft.Extensions.Logging.ILogger> _loggerLazy = new(() => ZLog.GetLogger<ModelTileLayerService>());

        [UnityEngine.RuntimeInitializeOnLoadMethod(UnityEngine.RuntimeInitializeLoadType.SubsystemRegistration)]
        static void OnRuntimeInitializeOnLoadMethod()
        {
            if (_loggerLazy.IsValueCreated)
                _loggerLazy = new Lazy<Microsoft.Extensions.Logging.ILogger>(() => ZLog.GetLogger<ModelTileLayerService>());
        }

        #endregion
    }
}

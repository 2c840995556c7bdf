/*
 * Exposes one model-tile layer whose provider is built from the definition through GetProvider.
 * The provider's state changes are copied into this service's State, and that State then decides
 * whether callers may stream cached tileset data. The static logger is created on first use and
 * rebuilt at subsystem registration only if it already existed.
 */
using System.Threading;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.Maps.ModelTiles;
using _Absorber.Core.Network.Primatives;
using _Absorber.Core.Services.Abstract;
using _Absorber.Core.Services.Definition;
using _Absorber.Infrastructure.Maps.Services.Abstract;
using _Absorber.Infrastructure.Services;
using Cysharp.Threading.Tasks;
using Cysharp.Threading.Tasks.Linq;
using JetBrains.Annotations;
using Microsoft.Geospatial;
using Newtonsoft.Json;
using ZLogger;

namespace _Absorber.Infrastructure.Maps.Services
{
    [UsedImplicitly]
    [AbsLog]
    public class SingleModelTileService : ProviderLayerService<SingleModelLayerDefinition, IModelTileProvider, SingleModelProvider>, IModelTileLayerService
    {
        #region Logger

        /// <summary>
        /// Shared by all instances; Lazy defers creating the logger until Logger is first read.
        /// </summary>
        private static System.Lazy<Microsoft.Extensions.Logging.ILogger> _loggerLazy =
            new(ZLog.GetLogger<SingleModelTileService>);

        [UnityEngine.RuntimeInitializeOnLoadMethod(UnityEngine.RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void OnRuntimeInitializeOnLoadMethod()
        {
            // Only recreate the logger if it was already created (i.e., after a domain reload)
            if (_loggerLazy.IsValueCreated)
                _loggerLazy = new System.Lazy<Microsoft.Extensions.Logging.ILogger>(ZLog.GetLogger<SingleModelTileService>);
        }
        
        private static Microsoft.Extensions.Logging.ILogger Logger => _loggerLazy.Value;

        #endregion

        /// <summary>
        /// Returns null, not an empty sequence, unless the provider last reported RequestSuccess.
        /// </summary>
        public IUniTaskAsyncEnumerable<NetworkedTilesetData?> GetModelTileCacheAsync(CancellationToken externalToken)
        {
            // Any other state, such as an error or not yet loaded, gives null here.
            if (State != ServiceState.RequestSuccess)
                return null;

            // Even in RequestSuccess, a null provider makes this return null.
            return LayerProvider?.GetModelTileCacheAsync(externalToken);
        }

        /// <summary>
        /// A missing provider is logged and returned as null, leaving no state forwarding for this
        /// layer.
        /// </summary>
        protected override IModelTileProvider GetProvider(SingleModelProvider providerType)
        {
            var provider = providerType.GetProvider(Definition);
            if (provider == null)
            {
                Logger.ZLogWarning($"Failed to get {providerType} provider for {nameof(ModelTileLayerService)}");
                return null;
            }
            // This forwarding is what can set State to RequestSuccess, which
            // GetModelTileCacheAsync requires. The lambda captures this service, so the provider
            // keeps a reference to it.
            provider.StateChanged += state => State = state;
            return provider;
        }
    }
}

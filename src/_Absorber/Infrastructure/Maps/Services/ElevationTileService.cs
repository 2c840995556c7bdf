/*
 * Serves elevation tiles through a provider supplied by the ProviderLayerService base.
 * InitializeService lets the base set up first and then fixes Resolution. GetProvider builds the
 * provider from Definition and ties the service's State to the provider's reported state.
 * GetElevationTileData forwards requests only while that State is Ready.
 */
using System;
using Cysharp.Threading.Tasks;
using JetBrains.Annotations;
using System.Threading;
using _Absorber.Core.Maps.Tiles.Elevation;
using _Absorber.Core.Services.Abstract;
using _Absorber.Core.Services.Definition;
using _Absorber.Infrastructure.Maps.Services.Abstract;
using _Absorber.Infrastructure.Services;
using Microsoft.Extensions.Logging;
using _Absorber.Core.Extensions.Logging;

namespace _Absorber.Infrastructure.Maps.Services
{
    [UsedImplicitly]
    [AbsLog("")]
    /// <inheritdoc />
    public class ElevationTileService : ProviderLayerService<ElevationLayerDefinition, IElevationTileProvider, ElevationProvider>
    {
        public int Resolution {get; private set;}

        /// <inheritdoc />
        public override async UniTask InitializeService(ElevationLayerDefinition definition, CancellationToken token = default)
        {
            await base.InitializeService(definition, token);
            // Falls back in order: the provider's TileResolution, then the definition's
            // Resolution, then 32. For example, no provider and a null definition Resolution give
            // 32.
            Resolution = LayerProvider?.TileResolution ?? definition.Resolution ?? 32;
        }


        /// <summary>
        /// <inheritdoc cref="IElevationTileProvider.GetTileData"/>
        /// </summary>
        public async UniTask<short[]> GetElevationTileData(int x, int y, int z, CancellationToken cancellationToken = default)
        {
            // Returns null rather than throwing while not Ready, so callers must handle a null
            // array.
            if (State != ServiceState.Ready) return null;
            // With no provider, a completed task holding null is awaited, so the result is null as
            // well.
            return await (LayerProvider?.GetTileData(x, y, z, cancellationToken) ?? UniTask.FromResult<short[]>(null));
        }

        /// <inheritdoc />
        protected override IElevationTileProvider GetProvider(ElevationProvider providerType)
        {
            var provider = providerType.GetProvider(Definition);
            // Every state the provider reports is copied into State, which is what gates
            // GetElevationTileData.
            provider.StateChanged += state => State = state;
            return provider;
        }

        #region Logging
        private static Microsoft.Extensions.Logging.ILogger Logger => _loggerLazy.Value;

        private static Lazy<Microsoft.Extensions.Logging.ILogger> _loggerLazy = new(() => ZLog.GetLogger<ElevationTileService>());

        [UnityEngine.RuntimeInitializeOnLoadMethod(UnityEngine.RuntimeInitializeLoadType.SubsystemRegistration)]
        static void OnRuntimeInitializeOnLoadMethod()
        {
            if (_loggerLazy.IsValueCreated)
                _loggerLazy = new Lazy<Microsoft.Extensions.Logging.ILogger>(() => ZLog.GetLogger<ElevationTileService>());
        }

        #endregion
    }
}

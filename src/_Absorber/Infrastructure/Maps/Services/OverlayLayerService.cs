/*
 * Overlay layer service that fetches feature collections for a map bounding box through its layer
 * provider. GetProvider builds that provider from the OverlayLayerProvider and the service
 * Definition, and ties the provider's state changes to this service's State. PerformRequest then
 * hands each bounds query to that provider.
 */
using System.Threading;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.Maps.Features;
using _Absorber.Core.Services.Definition;
using _Absorber.Infrastructure.Maps.Services.Abstract;
using _Absorber.Infrastructure.Services;
using Cysharp.Threading.Tasks;
using Microsoft.Geospatial;
using NetTopologySuite.Features;

namespace _Absorber.Infrastructure.Maps.Services
{
    [AbsLog]
    public class OverlayLayerService : ProviderLayerService<OverlayLayerDefinition, IFeatureRequester, OverlayLayerProvider>
    {
        #region Logger

        private static System.Lazy<Microsoft.Extensions.Logging.ILogger> _loggerLazy =
            new(ZLog.GetLogger<OverlayLayerService>);

        [UnityEngine.RuntimeInitializeOnLoadMethod(UnityEngine.RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void OnRuntimeInitializeOnLoadMethod()
        {
            // Only recreate the logger if it was already created (i.e., after a domain reload)
            if (_loggerLazy.IsValueCreated)
            {
                _loggerLazy = new System.Lazy<Microsoft.Extensions.Logging.ILogger>(ZLog.GetLogger<OverlayLayerService>);
            }
        }
        
        private static Microsoft.Extensions.Logging.ILogger Logger => _loggerLazy.Value;

        #endregion

        public async UniTask<FeatureCollection> PerformRequest(GeoBoundingBox mapBounds, CancellationToken token)
        {
            // With no provider yet, the request yields null rather than throwing, so callers must
            // check for a null collection.
            if (LayerProvider == null)
                return null;

            return await LayerProvider.PerformRequest(mapBounds, token);
        }

        protected override IFeatureRequester GetProvider(OverlayLayerProvider providerType)
        {
            var provider = providerType.GetProvider(Definition);
            // Each call adds a handler, so every provider built here keeps pushing its state into
            // this service's State.
            provider.StateChanged += state => State = state;
            return provider;
        }
    }
}

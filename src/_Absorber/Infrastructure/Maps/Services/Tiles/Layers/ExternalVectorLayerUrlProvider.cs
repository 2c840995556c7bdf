/*
 * Serves one vector layer straight from a single configured URL. The constructor formats the
 * definition's template into an absolute address. LoadFeatureCollections wraps that address in a
 * one-item list named after the service, and the feature download comes from a
 * FeatureObjectFileRequester given the IsDynamic flag. The load method awaits nothing and returns
 * an already completed UniTask.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using _Absorber.Core.Maps.Features.Network;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.Maps.Features;
using _Absorber.Core.Services.Abstract;
using _Absorber.Core.Services.Definition;
using _Absorber.Core.Utility.Extensions;
using _Absorber.Core.Utility.UriTemplate;
using _Absorber.Infrastructure.Maps.GeoJson.Manager;
using Cysharp.Threading.Tasks;
using Microsoft.Extensions.Logging;
using ILogger = Microsoft.Extensions.Logging.ILogger;
using UnityEngine;
using IServiceProvider = _Absorber.Core.Services.Definition.IServiceProvider;
using ZLogger;

namespace _Absorber.Infrastructure.Maps.Services.Tiles.Layers
{
    [AbsLog]
    public class ExternalVectorLayerUrlProvider : IExternalVectorLayerProvider
    {
        private static Lazy<ILogger> _loggerLazy = new(ZLog.GetLogger<ExternalVectorLayerUrlProvider>);

        private static ILogger Logger => _loggerLazy.Value;

        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        static void OnRuntimeInitializeOnLoadMethod()
        {
            if (_loggerLazy.IsValueCreated)
            {
                _loggerLazy = new Lazy<ILogger>(ZLog.GetLogger<ExternalVectorLayerUrlProvider>);
            }
        }
        
        private readonly Uri _baseEndpoint;
        private readonly ExternalVectorLayerDefinition _definition;
        
        public event Action<ServiceState> StateChanged;
        /// <summary>
        /// Set to true on every constructor path and passed to FeatureObjectFileRequester, where
        /// the manifest provider passes false.
        /// </summary>
        public bool IsDynamic { get; }

        public ExternalVectorLayerUrlProvider(ExternalVectorLayerDefinition definition)
        {
            _definition = definition;
            // A missing API key becomes an empty string before formatting. Unlike the manifest
            // provider, no '/' is appended, because this address is requested as it stands.
            var formatter = new DefaultUrlTemplateFormatter(definition.UriTemplate, definition.ApiKey ?? "");
            if (!Uri.TryCreate(formatter.Format(), UriKind.Absolute, out _baseEndpoint))
            {
                Logger.ZLogError(
                    $"Could not parse {definition.ServiceName}'s Uri, {formatter.FormatExample()}, into a valid uri string!!");
                StateChanged?.Invoke(ServiceState.InternalError);
                // An empty relative Uri keeps the field non-null, so the IsAbsoluteUri test in
                // LoadFeatureCollections runs without a null check.
                _baseEndpoint = new Uri("", UriKind.Relative);
            }
            
            IsDynamic = true;
        }

        public UniTask<List<IExternalVectorLayerProvider.NamedFeatureCollection>> LoadFeatureCollections(CancellationToken token)
        {
            // An address that did not parse gives an empty list instead of a download.
            if (!_baseEndpoint.IsAbsoluteUri)
                return UniTask.FromResult(new List<IExternalVectorLayerProvider.NamedFeatureCollection>());
            // The single collection takes the service name as its name.
            var namedCollection =
                new IExternalVectorLayerProvider.NamedFeatureCollection(_definition.ServiceName, BuildPromise(token));
            return UniTask.FromResult(new List<IExternalVectorLayerProvider.NamedFeatureCollection>{ namedCollection });
        }

        /// <summary>
        /// Each call builds a new requester for the same absolute address and returns the promise
        /// it gives for the download.
        /// </summary>
        private UniPromise<DynamicFeatureCollection> BuildPromise(CancellationToken token)
        {
            var featureObjectFileRequester = new FeatureObjectFileRequester(_baseEndpoint.AbsoluteUri, IsDynamic);
            return featureObjectFileRequester.GetDownloadPromise(token);
        }
    }
}

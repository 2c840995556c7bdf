/*
 * Base for providers that serve exactly one model tileset from a single URL. The constructor asks
 * the derived class for a URL formatter and formats the endpoint once. Each enumeration of
 * GetModelTileCacheAsync checks that endpoint over HTTP. On success it yields one tileset record
 * built from the endpoint and the bounds. On failure it raises StateChanged with Error and yields
 * nothing.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Threading;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.HttpClient.DnsClient;
using _Absorber.Core.Maps.ModelTiles;
using _Absorber.Core.Network.Primatives;
using _Absorber.Core.Services.Abstract;
using _Absorber.Core.Services.Definition;
using _Absorber.Core.Utility.UriTemplate;
using Cysharp.Threading.Tasks;
using Cysharp.Threading.Tasks.Linq;
using Microsoft.Extensions.Logging;
using ILogger = Microsoft.Extensions.Logging.ILogger;
using UnityEngine;
using ZLogger;

namespace _Absorber.Infrastructure.Maps.Services.Abstract
{
    [AbsLog]
    public abstract class SingleModelTileProviderBase : IModelTileProvider
    {
        public event Action<ServiceState> StateChanged;

        protected readonly SingleModelLayerDefinition  LayerDefinition;
        private readonly   string                      _tilesetName;
        private readonly   string                      _endPoint;
        private readonly   DefaultUrlTemplateFormatter _formatter;

        /// <summary>
        /// This is called from the base constructor, before the derived constructor body runs.
        /// Overrides must therefore rely only on the definition argument and not on derived
        /// instance fields.
        /// </summary>
        protected abstract DefaultUrlTemplateFormatter BuildFormatter(SingleModelLayerDefinition definition);

        /// <summary>
        /// Copied into ssMult on every tileset record; derived classes can override it.
        /// </summary>
        protected virtual float DefaultScreenError => 8;

        protected SingleModelTileProviderBase(SingleModelLayerDefinition definition)
        {
            LayerDefinition = definition;

            _tilesetName    = definition.ServiceName;
            // A failure here is logged and rethrown, so no provider is created with a missing
            // formatter.
            try
            {
                _formatter = BuildFormatter(definition);
            }
            catch (Exception e)
            {
                Logger.ZLogError($"{e}");
                throw;
            }
            // The endpoint is formatted once. Later changes to the definition do not affect
            // requests.
            _endPoint       = _formatter.Format();
        }

        /// <summary>
        /// By default latitude and longitude both span -π to π. Height uses LLBounds' default
        /// values.
        /// </summary>
        protected virtual TileBoundsCollection GetTilesetBounds()
        {
            return new TileBoundsCollection()
            {
                latBounds    = new LLBounds() { maximum = Math.PI,  minimum = -Math.PI },
                lonBounds    = new LLBounds() { maximum = Math.PI,  minimum = -Math.PI },
                heightBounds = new LLBounds(),
            };
        }

        public virtual IUniTaskAsyncEnumerable<NetworkedTilesetData?> GetModelTileCacheAsync(CancellationToken token)
        {
            // Nothing is requested until the sequence is enumerated, and each enumeration sends a
            // new request.
            return UniTaskAsyncEnumerable.Create<NetworkedTilesetData?>(async (writer, t) =>
            {
                using var client = new DnsHttpClient();

                var resp = await client.GetAsync(_endPoint, t);
                // A null response and a non-success status are treated the same way. The sequence
                // simply ends without yielding.
                if (resp == null || !resp.IsSuccessStatusCode)
                {
                    // With no response at all, BadRequest is logged as the status. The URL shown
                    // comes from FormatExample rather than the formatted endpoint.
                    Logger.ZLogWarning($"Failed contact endpoint {_formatter?.FormatExample()} for service {LayerDefinition.ServiceName}: {resp?.StatusCode ?? HttpStatusCode.BadRequest}");
                    StateChanged?.Invoke(ServiceState.Error);
                    return;
                }

                // Deconstructs the record struct positionally, so the tuple order must match its
                // declaration order.
                var (latBounds, lonBounds, heightBounds) = GetTilesetBounds();

                var tilesetData = new NetworkedTilesetData()
                {
                    tilesetName    = _tilesetName,
                    Latitude_bounds      = latBounds,
                    Longitude_bounds     = lonBounds,
                    Height_bounds        = heightBounds,
                    tilesetUrl     = _endPoint,
                    hideTileset    = true,
                    ssMult         = DefaultScreenError,
                };

                await writer.YieldAsync(tilesetData);
            });
        }

        private static ILogger Logger => _loggerLazy.Value;

        private static Lazy<ILogger> _loggerLazy = new(() => ZLog.GetLogger<SingleModelTileProviderBase>());

        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        static void OnRuntimeInitializeOnLoadMethod()
        {
            if (_loggerLazy.IsValueCreated)
                _loggerLazy = new(() => ZLog.GetLogger<SingleModelTileProviderBase>());
        }

        protected readonly record struct TileBoundsCollection(
            LLBounds latBounds,
            LLBounds lonBounds,
            LLBounds heightBounds);
    }
}

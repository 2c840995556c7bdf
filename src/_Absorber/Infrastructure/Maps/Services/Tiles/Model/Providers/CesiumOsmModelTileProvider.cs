/*
 * Looks up a Cesium ion asset endpoint from the layer definition and turns its reply into one
 * model tileset entry. The constructor picks the asset id and stores the endpoint URL and API key.
 * When GetModelTileCacheAsync is enumerated, it calls that endpoint with the key as a bearer
 * token. It then reads the tileset url and access token from the JSON and yields one
 * NetworkedTilesetData that combines the two. A failed status or a null url or token is logged,
 * raised through StateChanged as Error, and ends the enumeration empty.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Text.Json;
using System.Threading;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.HttpClient;
using _Absorber.Core.Maps.ModelTiles;
using _Absorber.Core.Network.Primatives;
using _Absorber.Core.Services.Abstract;
using _Absorber.Core.Services.Definition;
using _Absorber.Core.Utility.UriTemplate;
using Cysharp.Threading.Tasks;
using Cysharp.Threading.Tasks.Linq;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json.Linq;
using UnityEngine;
using ZLogger;

namespace _Absorber.Infrastructure.Maps.Services.Tiles.Model.Providers
{
    [AbsLog()]
    public class CesiumOsmModelTileProvider : IModelTileProvider
    {
        /// <summary>
        /// Used when the definition's Data has no AssetId entry.
        /// </summary>
        private const string DefaultAssetId = "96188";
        private const int ScreenSpaceError = 8;
        
        private readonly SingleModelLayerDefinition _layerDefinition;

        public event Action<ServiceState> StateChanged;
        
        private readonly string _baseUrl;
        private readonly string _apiKey;
        
        public CesiumOsmModelTileProvider(SingleModelLayerDefinition definition)
        {
            _layerDefinition = definition;

            if (definition.Data != null && definition.Data.TryGetValue("AssetId", out var val))
            {
                // A numeric id such as 96188 is converted to its string form by Newtonsoft; a JSON
                // null gives null and takes the error path.
                var convert = val.ToObject<string>();
                // On this failure, StateChanged has no subscribers yet during construction, so
                // only the log and the "error" URL record it.
                if (convert == null)
                {
                    Logger.ZLogWarning(
                        $"Could not build service {definition.ServiceName}! Failed to parse AssetId");
                    // The early return after this also skips the assignment of _apiKey, so it
                    // stays null. Enumerating this provider then sends a request to the relative
                    // string "error" with no key.
                    _baseUrl = "error";
                    StateChanged?.Invoke(ServiceState.Error);
                    return;
                }

                // The id is placed into the path as it stands, without escaping.
                _baseUrl = $"https://api.cesium.com/v1/assets/{convert}/endpoint";
            }
            else
            {
                _baseUrl = $"https://api.cesium.com/v1/assets/{DefaultAssetId}/endpoint";
            }

            _apiKey = definition.ApiKey;
        }

        /// <summary>
        /// Yields at most one tileset entry, and yields none on any failure; each enumeration makes
        /// a new request.
        /// </summary>
        public IUniTaskAsyncEnumerable<NetworkedTilesetData?> GetModelTileCacheAsync(CancellationToken token)
        {
            return UniTaskAsyncEnumerable.Create<NetworkedTilesetData?>(async (writer, t) =>
            {
                // Both the enumeration token and the caller's token can cancel the request.
                using var mergedToken = CancellationTokenSource.CreateLinkedTokenSource(t, token);
                // A new client is created for each enumeration and disposed when the enumeration's
                // delegate finishes.
                using var client = new System.Net.Http.HttpClient();
                
                // This is the definition's long-lived key. The short-lived accessToken read from
                // the response below is a separate token that is appended to the tileset URL.
                client.DefaultRequestHeaders.Authorization =
                    new AuthenticationHeaderValue("Bearer", _apiKey);
                
                
                var response = await client.GetAsync(_baseUrl,
                    mergedToken.Token);
                
                if (!response.IsSuccessStatusCode)
                {
                    Logger.ZLogWarning(
                        $"Could not load service {_layerDefinition.ServiceName}. Got status code {response.StatusCode}");
                    StateChanged?.Invoke(ServiceState.Error);
                    return;
                } 
                
                //Parse json payload for token and url
                var respJson = await response.Content.ReadAsStringAsync();
                var doc = JsonDocument.Parse(respJson);
                // GetProperty throws if a key is absent, so the null check below only covers keys
                // that are present with a null value.
                string tilesetUrl = doc.RootElement.GetProperty("url").GetString();
                string accessToken = doc.RootElement.GetProperty("accessToken").GetString();
                if (tilesetUrl == null || accessToken == null)
                {
                    Logger.ZLogWarning(
                        $"Could not load service {_layerDefinition.ServiceName}, failed to parse json!");
                    StateChanged?.Invoke(ServiceState.Error);
                    return;
                }
                
                // The access token is joined to the url with "&", which assumes the returned url
                // already has a query string. For example, ".../tileset.json?v=1" becomes
                // ".../tileset.json?v=1&access_token=abc". Both latitude and longitude bounds are
                // set to -π..π, and Height_bounds is left at its default.
                var result = new NetworkedTilesetData
                {
                    tilesetName = _layerDefinition.ServiceName,
                    Latitude_bounds = new LLBounds()
                    {
                        maximum = Math.PI,
                        minimum = -Math.PI
                    },
                
                    Longitude_bounds = new LLBounds()
                    {
                        maximum = Math.PI,
                        minimum = -Math.PI
                    },
                    Height_bounds = default,
                    tilesetUrl = $"{tilesetUrl}&access_token={accessToken}",
                    hideTileset = true,
                    ssMult = ScreenSpaceError
                };

                // Only this single item is written; the stream completes when the delegate
                // returns.
                await writer.YieldAsync(result);
            });
        }

        private static Microsoft.Extensions.Logging.ILogger Logger => _loggerLazy.Value;
        private static Lazy<Microsoft.Extensions.Logging.ILogger> _loggerLazy =
            new(() => ZLog.GetLogger<CesiumOsmModelTileProvider>());

        [UnityEngine.RuntimeInitializeOnLoadMethod(UnityEngine.RuntimeInitializeLoadType
            .SubsystemRegistration)]
        
        private static void OnRuntimeInitializeOnLoadMethod()
        {
            // The Lazy is replaced only once a logger has been created. The next Logger access
            // then builds a new logger instead of reusing one held in a static field from an
            // earlier run.
            if (_loggerLazy.IsValueCreated)
                _loggerLazy = new(() => ZLog.GetLogger<CesiumOsmModelTileProvider>());
        }
    }
}

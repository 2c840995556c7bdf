/*
 * Reads a JSON manifest from a configured web folder and turns each listed entry into a named
 * feature collection whose GeoJSON download is left pending. The constructor resolves the folder
 * address and the manifest address once. LoadFeatureCollections then fetches and parses the
 * manifest off the main thread, groups the entries by json_dir and builds one collection per entry
 * through LoadFeatureFromWeb. A failed request, an empty manifest or a manifest that does not
 * parse is logged and gives an empty list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.HttpClient.DnsClient;
using _Absorber.Core.Maps.Features;
using _Absorber.Core.Maps.Features.Network;
using _Absorber.Core.Services.Abstract;
using _Absorber.Core.Services.Definition;
using _Absorber.Core.Utility.Extensions;
using _Absorber.Core.Utility.UriTemplate;
using _Absorber.Infrastructure.Maps.GeoJson.Manager;
using Cysharp.Threading.Tasks;
using Microsoft.Extensions.Logging;
using ILogger = Microsoft.Extensions.Logging.ILogger;
using Newtonsoft.Json;
using UnityEngine;
using IServiceProvider = _Absorber.Core.Services.Definition.IServiceProvider;
using ZLogger;

namespace _Absorber.Infrastructure.Maps.Services.Tiles.Layers
{
    /// <summary>
    /// Loads vector layers from a manifest JSON file that describes each layer.
    /// Returns one collection per entry in the manifest.
    /// Expected ManifestProvider data entry: { "ManifestEndpoint": "meta/manifest.json" }
    /// </summary>
    [AbsLog]
    public class ExternalVectorLayerManifestProvider : IExternalVectorLayerProvider
    {
        /// <summary>
        /// Fallback manifest address, resolved against the base folder when the definition's Data
        /// has no usable ManifestEndpoint entry.
        /// </summary>
        private static readonly Uri DefaultManifestPartial = new Uri("Manifest", UriKind.Relative);
        private const string DefaultCustomLayersGroupName = "Custom Layers"; // for entries with json_dir "."

        private static Lazy<ILogger> _loggerLazy = new(ZLog.GetLogger<ExternalVectorLayerManifestProvider>);

        private static ILogger Logger => _loggerLazy.Value;

        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        static void OnRuntimeInitializeOnLoadMethod()
        {
            // The logger is rebuilt at subsystem registration only if it was already created, so a
            // new play session gets its own logger instead of one kept in a static from an earlier
            // session.
            if (_loggerLazy.IsValueCreated)
            {
                _loggerLazy = new Lazy<ILogger>(ZLog.GetLogger<ExternalVectorLayerManifestProvider>);
            }
        }

        private const string ManifestEndpointDataEntryName = "ManifestEndpoint";

        private readonly ExternalVectorLayerDefinition _definition;
        private readonly Uri _baseEndpoint;
        private readonly Uri _manifestEndpoint;

        public event Action<ServiceState> StateChanged;

        public ExternalVectorLayerManifestProvider(ExternalVectorLayerDefinition definition)
        {
            _definition = definition;

            var formatter = new DefaultUrlTemplateFormatter(definition.UriTemplate, definition.ApiKey);
            var normalized = formatter.Format();

            // Ensure we treat the URI template as a folder
            if (!normalized.EndsWith('/')) normalized += "/";

            // Base endpoint, e.g "abs-vector-layer://layers/"
            if (!Uri.TryCreate(normalized, UriKind.Absolute, out _baseEndpoint))
            {
                Logger.ZLogError(
                    $"Could not parse {definition.ServiceName}'s Uri, {formatter.FormatExample()}, into a valid uri string!!");
                StateChanged?.Invoke(ServiceState.InternalError);
                // Both endpoints stay null (the failed TryCreate sets _baseEndpoint to null and
                // _manifestEndpoint is not assigned), so a later load logs the failure and gives an
                // empty list.
                return;
            }

            // Get the manifest endpoint via Data, if not found use default "Manifest".
            // Use relative URI so relative references within the site remain correct.
            string manifestEndpointRelativeStr = null;
            // The `?? false` covers a definition without Data; an entry whose value converts to
            // null falls through to the default manifest address.
            if (definition.Data?.TryGetValue(ManifestEndpointDataEntryName, out var manifestEndpointToken) ?? false)
            {
                if ((manifestEndpointRelativeStr = manifestEndpointToken.ToObject<string>()) != null)
                {
                    var relative = new Uri(manifestEndpointRelativeStr, UriKind.Relative);
                    _manifestEndpoint = new Uri(_baseEndpoint, relative);
                    return;
                }
            }

            _manifestEndpoint = new Uri(_baseEndpoint, DefaultManifestPartial);
        }

        /// <summary>
        /// Returns once the manifest is parsed; each returned collection carries its own download
        /// promise, and this method does not await any of them.
        /// </summary>
        public async UniTask<List<IExternalVectorLayerProvider.NamedFeatureCollection>> LoadFeatureCollections(CancellationToken token)
        {
            // Disposed on every return path, this switches back to the caller's context; until
            // then the work runs on the thread pool, so most logging below is posted to the main
            // thread.
            await using var returnToContext = UniTask.ReturnToCurrentSynchronizationContext();
            await UniTask.SwitchToThreadPool();
            using var httpHandler = new HttpClientHandler
            {
                ClientCertificateOptions = ClientCertificateOption.Manual
            };
            using var httpClient = new DnsHttpClient(httpHandler);

            string manifestResult;
            try
            {
                // Any exception thrown by the request, an OperationCanceledException included, is
                // caught below and logged, and the caller gets an empty list.
                manifestResult = await httpClient.GetAsString(_manifestEndpoint, token);
                if (string.IsNullOrEmpty(manifestResult))
                {
                    AsyncUtils.RunOnMainThread(() => Logger.ZLogWarning(
                        $"Could not read manifest from {_manifestEndpoint}!"));
                    return new List<IExternalVectorLayerProvider.NamedFeatureCollection>();
                }
            }
            catch (Exception ex)
            {
                Logger.ZLogError($"{ex}");
                return new List<IExternalVectorLayerProvider.NamedFeatureCollection>();
            }

            ManifestEntry[] entries;
            try
            {
                // The manifest must be a top-level JSON array; a body that does not fit
                // ManifestEntry[] throws JsonException, and the literal null deserializes to null,
                // so both cases reach the check below.
                entries = JsonConvert.DeserializeObject<ManifestEntry[]>(manifestResult);
            }
            catch (JsonException)
            {
                entries = null;
            }

            if (entries == null)
            {
                AsyncUtils.RunOnMainThread(() => Logger.ZLogError(
                    $"{_definition.ServiceName} failed to deserialize its manifest!"));
                return new List<IExternalVectorLayerProvider.NamedFeatureCollection>();
            }

            AsyncUtils.RunOnMainThread(() => Logger.ZLogDebug(
                $"{_definition.ServiceName} Manifest deserialized into {entries.Length} entries!"));

            // Group by folder (json_dir), normalize root (".") to DefaultCustomLayersGroupName
            var groups = new Dictionary<string, List<ManifestEntry>>();
            foreach (var e in entries)
            {
                var rawDir = e.JsonDir;
                // A json_dir of ".", "/." or "//." maps to the Custom Layers group; any other
                // value is used as written, leading slash kept, so "/roads" and "roads" form
                // separate groups.
                var folderKey = rawDir.TrimStart('/') == "." ? DefaultCustomLayersGroupName : rawDir;
                if (!groups.ContainsKey(folderKey)) groups[folderKey] = new List<ManifestEntry>();
                groups[folderKey].Add(e);
            }

            var namedFeatureCollections = new List<IExternalVectorLayerProvider.NamedFeatureCollection>();
            // Grouping only affects order: entries sharing a json_dir come out next to each other,
            // and each collection is named by its own json_name.
            foreach (var groupKey in groups.Keys)
            {
                foreach (var entry in groups[groupKey])
                {
                    // Resolve against Base Endpoint
                    var jsonPath = entry.JsonPath.TrimStart('/');
                    var absJsonEndpoint = new Uri(_baseEndpoint, jsonPath);
                    var vector = LoadFeatureFromWeb(entry.JsonName, absJsonEndpoint, token);
                    namedFeatureCollections.Add(vector);
                }
            }

            return namedFeatureCollections;
        }

        /// <summary>
        /// Wraps the download promise from FeatureObjectFileRequester without awaiting it; false
        /// goes in the place where ExternalVectorLayerUrlProvider passes its IsDynamic flag.
        /// </summary>
        private IExternalVectorLayerProvider.NamedFeatureCollection LoadFeatureFromWeb(string jsonName, Uri url, CancellationToken token)
        {
            var featureObjectFileRequester = new FeatureObjectFileRequester(url.AbsoluteUri, false);
            var promise = featureObjectFileRequester.GetDownloadPromise(token);
            return new IExternalVectorLayerProvider.NamedFeatureCollection(jsonName, promise);
        }

        // The manifest object inside the JSON
        [Serializable]
        private struct ManifestEntry
        {
            /// <summary>
            /// Newtonsoft maps these snake_case keys onto the properties; a key absent from an
            /// entry leaves its property null.
            /// </summary>
            [JsonProperty("json_path")] public string JsonPath { get; set; }
            [JsonProperty("json_name")] public string JsonName { get; set; }
            [JsonProperty("json_dir")]  public string JsonDir { get; set; }
            // Additional fields are ignored but can be added if needed later.
        }
    }
}

/*
 * Loads the model tileset metadata listed in a remote manifest. The constructor expands the
 * layer's URI template into a base endpoint, then takes the manifest address and a download batch
 * size from the layer's optional Data entries. Each enumeration, on the server only, fetches the
 * manifest on a thread pool thread and parses it into entries. It then resolves each entry's path
 * against the base endpoint, downloads the metadata in batches and yields each result as it
 * completes. The data store is found on first use and passed to every download.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.HttpClient.DnsClient;
using _Absorber.Core.Maps.ModelTiles;
using _Absorber.Core.Network.Primatives;
using _Absorber.Core.Services.Abstract;
using _Absorber.Core.Services.Definition;
using _Absorber.Core.Utility.Extensions;
using _Absorber.Core.Utility.UriTemplate;
using _Absorber.Infrastructure.Maps.Services.Tiles.Model.Providers.Utils;
using _Absorber.Infrastructure.Services.DataStore;
using _Absorber.Infrastructure.Services.Provider;
using Cysharp.Threading.Tasks;
using Cysharp.Threading.Tasks.Linq;
using JetBrains.Annotations;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Unity.Netcode;
using ZLogger;

namespace _Absorber.Infrastructure.Maps.Services.Tiles.Model.Providers;

[AbsLog]
[UsedImplicitly]
public class ManifestModelTileProvider : IModelTileProvider, _Absorber.Core.Services.Definition.IServiceProvider
{
    /// <summary>
    /// Data key whose positive integer value caps how many downloads one batch starts.
    /// </summary>
    private const string DefaultMaxConcurrentDownloadsVariableName = "MaxConcurrentDownloads";
    /// <summary>
    /// With no cap, every manifest entry is started in a single batch.
    /// </summary>
    private const int DefaultMaxConcurrentDownloads = int.MaxValue;

    /// <summary>
    /// Data key holding a manifest path relative to the base endpoint; when the key is absent or
    /// its value is null, DefaultManifestPartial is used.
    /// </summary>
    private const string DefaultManifestEndpointVariableName = "ManifestEndpoint";
    private static readonly Uri DefaultManifestPartial = new("Manifest", UriKind.Relative);

    private static System.Lazy<ILogger> _loggerLazy =
        new(ZLog.GetLogger<ManifestModelTileProvider>);

    private readonly int _maxConcurrentDownloads;
    private readonly Uri _baseEndpoint;
    private readonly Uri _manifestEndpoint;
    private readonly ModelTileLayerDefinition _definition;
    private DataStoreService _dataStore;

    public ManifestModelTileProvider(ModelTileLayerDefinition definition)
    {
        _definition = definition;
        var formatter = new DefaultUrlTemplateFormatter(definition.UriTemplate, definition.ApiKey);
        var url = formatter.Format();

        // The trailing slash keeps the base's last segment when relative paths are resolved: a
        // base ending in /tiles resolves Manifest to /Manifest, while /tiles/ resolves it to
        // /tiles/Manifest.
        if (!url.EndsWith('/'))
            url += "/";

        // A template that does not expand to an absolute URI is logged with the formatter's
        // example output and rejected with an ArgumentException, so every constructed instance has
        // a valid base.
        if (!Uri.TryCreate(
                url,
                UriKind.Absolute,
                out _baseEndpoint))
        {
            Logger.ZLogError(
                $"Could not parse {definition.ServiceName}'s Uri, {formatter.FormatExample()}, into a valid uri string!!"
            );
            StateChanged?.Invoke(ServiceState.Idle);
            throw new ArgumentException($"{url} is not a valid uri");
        }

        string manifestEndPoint = null;
        // manifestEndPoint stays null unless the Data key exists and its value converts to a
        // non-null string; that null is what selects the default below.
        if (definition.Data?.TryGetValue(DefaultManifestEndpointVariableName, out var manifestToken) ?? false)
            if ((manifestEndPoint = manifestToken.ToObject<string>()) != null)
            {
                // The value must parse as a relative URI, otherwise the Uri constructor throws out
                // of this constructor.
                var manifestUri = new Uri(manifestEndPoint, UriKind.Relative);
                _manifestEndpoint = new Uri(_baseEndpoint, manifestUri);
            }

        if (manifestEndPoint == null)
            _manifestEndpoint = new Uri(
                _baseEndpoint,
                DefaultManifestPartial);

        int? maxDownloads;
        if (
            definition.Data?.TryGetValue(
                DefaultMaxConcurrentDownloadsVariableName,
                out var jValMaxDownloads) ?? false)
        {
            // Zero or negative values fall through to the unlimited default; the early return
            // skips that assignment.
            maxDownloads = jValMaxDownloads.ToObject<int>();
            if (maxDownloads != null && maxDownloads.Value > 0)
            {
                _maxConcurrentDownloads = maxDownloads!.Value;
                return;
            }
        }

        _maxConcurrentDownloads = DefaultMaxConcurrentDownloads;
    }

    public event Action<ServiceState> StateChanged;

    public IUniTaskAsyncEnumerable<NetworkedTilesetData?> GetModelTileCacheAsync(CancellationToken externalToken)
    {
        if (_dataStore == null)
            _dataStore = ServiceLocator.GetByType<DataStoreDefinition>().FirstOrDefault() as DataStoreService;

        // The body runs only when the sequence is enumerated, and again for each enumeration, so
        // every consumer triggers a fresh manifest download.
        return UniTaskAsyncEnumerable.Create<NetworkedTilesetData?>(
            async (writer, token) =>
            {
                // On a client the sequence completes without items.
                if (!NetworkManager.Singleton.IsServer)
                    return;

                // Network and JSON work leave the main thread here, which is why most log calls
                // below are posted back through AsyncUtils.RunOnMainThread.
                await UniTask.SwitchToThreadPool();
                // Cancelling either the caller's token or the enumeration's token stops the work;
                // token is replaced with the linked one below so every later call observes both.
                using var source = CancellationTokenSource.CreateLinkedTokenSource(externalToken, token);
                using var handler = new HttpClientHandler();
                handler.ClientCertificateOptions = ClientCertificateOption.Manual;
                using var client = new DnsHttpClient(handler);
                token = source.Token;
                string metadataString;
                try
                {
                    metadataString = await client.GetAsString(_manifestEndpoint, token);
                    // An empty or missing response ends the sequence with a warning and no items.
                    if (string.IsNullOrEmpty(metadataString))
                    {
                        AsyncUtils.RunOnMainThread(
                            () =>
                            {
                                Logger.ZLogWarning($"Could not read manifest from {_manifestEndpoint}!");
                            });
                        return;
                    }
                }
                catch (Exception ex)
                {
                    // Request failures are logged and end the sequence without items instead of
                    // reaching the consumer.
                    Logger.ZLogError($"{ex}");
                    return;
                }

                ManifestEntry[] manifest;
                // The manifest is a JSON array of objects with json_path and tileset_name fields;
                // a literal null body yields a null array.
                manifest = JsonConvert.DeserializeObject<ManifestEntry[]>(metadataString);

                if (manifest == null)
                {
                    AsyncUtils.RunOnMainThread(
                        () =>
                        {
                            Logger.ZLogError($"{_definition.ServiceName} failed to deserialize its manifest!");
                        });
                    return;
                }

                AsyncUtils.RunOnMainThread(
                    () =>
                    {
                        Logger.ZLogDebug($"{_definition.ServiceName} Manifest deserialized into {manifest.Length} entries!");
                    });

                var downloads = 0;
                var deserialized = 0;
                var written = 0;
                var taskList = new List<UniTask<NetworkedTilesetData?>>();
                // The outer loop does not advance i itself; the inner loop takes up to
                // _maxConcurrentDownloads entries per pass. With 10 entries and a cap of 4, the
                // batches hold 4, 4 and 2 downloads, and each batch is fully drained before the
                // next one starts.
                for (var i = 0; i < manifest.Length;)
                {
                    for (var j = 0; j < _maxConcurrentDownloads; j++)
                    {
                        if (i >= manifest.Length)
                            break;

                        var entry = manifest[i++];
                        // Leading slashes are trimmed so an entry such as /a/tileset.json resolves
                        // under the base endpoint rather than from the host root.
                        var entryRelativePath = entry.JsonPath.TrimStart('/');
                        var entryUri = new Uri(_baseEndpoint, entryRelativePath);
                        downloads++;
                        var task = TilesetMetadataLoader.DownloadTilesetMetadata(
                            entry.TilesetName,
                            entryUri,
                            _dataStore,
                            token);
                        taskList.Add(task);
                    }

                    // WhenEach reports tasks in completion order, so results reach the consumer in
                    // the order downloads finish, not in manifest order; a result may be null.
                    await foreach (var res in UniTask.WhenEach(taskList))
                    {
                        Interlocked.Increment(ref deserialized);
                        await writer.YieldAsync(res.Result);
                        // written lags deserialized when the consumer stops during YieldAsync, and
                        // the summary log below shows both counts.
                        Interlocked.Increment(ref written);
                    }

                    // Clearing lets the list be reused for the next batch without awaiting tasks
                    // that have already finished.
                    taskList.Clear();
                }

                AsyncUtils.RunOnMainThread(
                    () =>
                    {
                        Logger.ZLogDebug(
                            $"{_definition.ServiceName} loaded {deserialized} ({written} written) entries out of {downloads}");
                    });
            });
    }


    private static ILogger Logger => _loggerLazy.Value;

    /// <summary>
    /// Drops a logger created in a previous play session so the next access builds a new one.
    /// </summary>
    [UnityEngine.RuntimeInitializeOnLoadMethod(UnityEngine.RuntimeInitializeLoadType.SubsystemRegistration)]
    private static void OnRuntimeInitializeOnLoadMethod()
    {
        if (_loggerLazy.IsValueCreated)
            _loggerLazy = new System.Lazy<ILogger>(ZLog.GetLogger<ManifestModelTileProvider>);
    }

    /// <summary>
    /// Shape of one manifest array element; the JsonProperty names map the snake_case JSON fields
    /// onto these properties.
    /// </summary>
    [Serializable]
    private struct ManifestEntry
    {
        [JsonProperty("json_path")]
        public string JsonPath { get; set; }

        [JsonProperty("tileset_name")]
        public string TilesetName { get; set; }
    }
}

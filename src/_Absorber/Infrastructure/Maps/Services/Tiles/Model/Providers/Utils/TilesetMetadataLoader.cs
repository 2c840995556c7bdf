/*
 * Gets tileset metadata for a named tileset. It first checks an optional data store. If nothing is
 * cached there, it downloads the JSON at the tileset URI, parses it into a compressed schema,
 * builds networked tileset data and caches the result. Cancellation, unparseable JSON, metadata
 * without a location, and errors inside the download block all return null instead of throwing.
 * Every log call is sent to the main thread. The shared logger is created lazily and swapped for a
 * fresh one at subsystem registration.
 */
using System;
using System.Threading;
using Unity.Mathematics;
using Microsoft.Extensions.Logging;
using ILogger = Microsoft.Extensions.Logging.ILogger;
using UnityEngine;
using _Absorber.Core.HttpClient.DnsClient;
using _Absorber.Core.Network.Primatives;
using _Absorber.Core.Utility.Extensions;
using _Absorber.Infrastructure.Maps.Services.Abstract;
using _Absorber.Infrastructure.Services.DataStore;
using ZLogger;
using Cysharp.Threading.Tasks;
using ZLinq.Linq;


namespace _Absorber.Infrastructure.Maps.Services.Tiles.Model.Providers.Utils
{
    public static class TilesetMetadataLoader
    {
        /// <summary>
        /// Runs at Unity subsystem registration. If a logger was already created, the Lazy is
        /// replaced so the next use fetches a new logger instead of reusing the old static one.
        /// </summary>
        [UnityEngine.RuntimeInitializeOnLoadMethod(UnityEngine.RuntimeInitializeLoadType.SubsystemRegistration)]
        static void OnRuntimeInitializeOnLoadMethod()
        {
            if (_loggerLazy.IsValueCreated)
            {
                _loggerLazy = new System.Lazy<ILogger>(() =>
                     _Absorber.Core.Extensions.Logging.ZLog.GetLogger("TilesetMetadataLoader"));
            }
        }

        static System.Lazy<ILogger> _loggerLazy = new System.Lazy<ILogger>(() =>
            _Absorber.Core.Extensions.Logging.ZLog.GetLogger("TilesetMetadataLoader"));

        static ILogger Logger => _loggerLazy.Value;

        /// <summary>
        /// Returns cached data, freshly built data, or null. The data-store lookup sits outside the
        /// try, so exceptions thrown there reach the caller.
        /// </summary>
        public static async UniTask<NetworkedTilesetData?> DownloadTilesetMetadata(string tilesetName, Uri tilesetUri, DataStoreService? dataStoreService = null, CancellationToken token = default(CancellationToken))
        {
            // With no data store, an already completed null task lets the same await path run.
            // AttachExternalCancellation lets the token end the wait early.
            ModelTileMetaData? existingMetadata = await (dataStoreService?.GetItem<ModelTileMetaData>(tilesetName) ??  UniTask.FromResult<ModelTileMetaData?>(null)).AttachExternalCancellation(token);
            if (token.IsCancellationRequested)
            {
                AsyncUtils.RunOnMainThread(() => Logger.ZLogWarning($"Token cancelled for download of tileset {tilesetName}"));
                return null;
            }

            if (existingMetadata != null)
            {
                AsyncUtils.RunOnMainThread(() => Logger.ZLogTrace($"##TilesetMetadataLoader: Found metadata found for {tilesetName} in the datastore!"));

                // The cached entry is turned into networked data using the absolute URI from this
                // call.
                return existingMetadata.GetNetworkedData(tilesetUri.AbsoluteUri);
            }

            try
            {
                AsyncUtils.RunOnMainThread(() => Logger.ZLogDebug($"##TilesetMetadataLoader: No metadata found for {tilesetName}: downloading and building it for the first time!"));
                // The client is disposed when the try block exits, on every path including early
                // returns and exceptions.
                using var httpClient = new DnsHttpClient();
                string result = await httpClient.GetAsString(tilesetUri.AbsoluteUri, token);
                // Checked again after the download, so a cancelled request never reaches parsing
                // or caching.
                if (token.IsCancellationRequested)
                {
                    AsyncUtils.RunOnMainThread(() => Logger.ZLogWarning($"Token cancelled for download of tileset {tilesetName}"));
                    return null;
                }
                var schema = DefaultWebServerMetadataLoader.TilesetSchemaCompressed.FromJson(result);
                if (schema == null)
                {
                    AsyncUtils.RunOnMainThread(() => Logger.ZLogWarning($"{tilesetName} could not deserialize into a schema and cant be loaded!"));
                    return null;
                }
                NetworkedTilesetData data = DefaultWebServerMetadataLoader.BuildFromTileset(schema, tilesetName);
                // A default LatLonAlt means the schema supplied no location, so the tileset is
                // rejected and not cached.
                if (data.LatLonAlt == default(Microsoft.Geospatial.LatLonAlt))
                {
                    AsyncUtils.RunOnMainThread(() => Logger.ZLogWarning($"Tileset {tilesetName} has an incomplete metadata file! It cannot be loaded!"));
                    return null;
                }

                // Set before caching and returning, so both the stored item and the caller see the
                // URL that was requested.
                data.tilesetUrl = tilesetUri.AbsoluteUri;

                if (dataStoreService != null)
                {
                    // This is awaited inside the try, so a failure while storing is caught below
                    // and returns null even though the download succeeded.
                    await dataStoreService.AddItem(data.GetDataStoreItem());
                }
                return data;
            }
            catch (Exception ex)
            {
                AsyncUtils.RunOnMainThread(() => Logger.ZLogWarning($"Failed to download tileset {tilesetName}: {ex}"));
                return null;
            }
        }


    }
}

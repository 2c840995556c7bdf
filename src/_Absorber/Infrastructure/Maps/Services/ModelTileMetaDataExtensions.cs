/*
 * Turns networked tileset data into a cache entry and back. GetDataStoreItem blanks the tileset
 * URL, serializes the rest with a Netcode FastBufferWriter and stores the bytes under the tileset
 * name. GetNetworkedData reads those bytes back and can put a URL back in, since none was stored.
 * The two are a pair, because the bytes are simply the Netcode serialized layout of
 * NetworkedTilesetData. A lazily created logger, reset at subsystem registration, traces both
 * directions.
 */
using System;
using System.Linq;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.Network.Primatives;
using UnityEngine;
using ZLogger;

namespace _Absorber.Infrastructure.Maps.Services
{
    [AbsLog]
    public static class ModelTileMetaDataExtensions
    {
        #region Logger

        /// <summary>
        /// Lazy delays ZLog.GetLogger until Logger is first read.
        /// </summary>
        private static System.Lazy<Microsoft.Extensions.Logging.ILogger> _loggerLazy =
            new(() => ZLog.GetLogger(nameof(ModelTileMetaDataExtensions)));

        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void OnRuntimeInitializeOnLoadMethod()
        {
            // Only recreate the logger if it was already created (i.e., after a domain reload)
            if (_loggerLazy.IsValueCreated)
            {
                _loggerLazy = new System.Lazy<Microsoft.Extensions.Logging.ILogger>(() =>
                    ZLog.GetLogger(nameof(ModelTileMetaDataExtensions)));
            }
        }

        private static Microsoft.Extensions.Logging.ILogger Logger => _loggerLazy.Value;

        #endregion

        private const int DefaultBufferSize = 1024;

        public static ModelTileMetaData GetDataStoreItem(this NetworkedTilesetData data)
        {
            // Create a copy of the data, but without the tileset URL
            data.tilesetUrl = "";
            
            Logger.ZLogTrace($"Serialize called on TilesetData {data}");

            using Unity.Netcode.FastBufferWriter writer = new(DefaultBufferSize, Unity.Collections.Allocator.Temp, int.MaxValue);
            writer.WriteNetworkSerializable(ref data);
            byte[] serializedData = writer.ToArray();

            // A failed or empty write still returns an entry holding those bytes, and
            // GetNetworkedData turns a null byte array into a null result.
            if (serializedData == null || serializedData.Length == 0)
                Logger.ZLogWarning($"Failed to serialize TilesetData {data}! A null will be loaded into the cache");

            return new ModelTileMetaData
            {
                CacheKey = data.tilesetName, TilesetDataSerialized = serializedData,
            };
        }

        public static NetworkedTilesetData? GetNetworkedData(this ModelTileMetaData data, string tilesetUrl = null)
        {
            if (data.TilesetDataSerialized == null)
            {
                Logger.ZLogTrace($"Data loaded from cache was null for Tileset {data.CacheKey}");
                return null;
            }

            using Unity.Netcode.FastBufferReader reader = new(data.TilesetDataSerialized, Unity.Collections.Allocator.Temp);
            reader.ReadNetworkSerializable(out NetworkedTilesetData tileData);

            Logger.ZLogTrace($"Deserialized TilesetData {tileData}");
            
            // Copy the url back into the tile.
            if (tilesetUrl != null)
                tileData.tilesetUrl = tilesetUrl;

            return tileData;
        }
    }
}

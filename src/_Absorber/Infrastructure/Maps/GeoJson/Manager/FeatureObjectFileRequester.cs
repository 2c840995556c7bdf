/*
 * Downloads a GeoJSON document from one absolute URI, deserializes it into a FeatureCollection,
 * fills in optional ids and converts it to a DynamicFeatureCollection. GetDownloadPromise is the
 * public entry and defers DownloadFeatures. In non-dynamic mode the converted collection is cached
 * after the first successful download and returned on later calls; dynamic mode downloads again on
 * every call.
 */
#nullable enable
using System;
using System.Threading;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.HttpClient.DnsClient;
using _Absorber.Core.Maps.Features.Network;
using _Absorber.Core.Maps.GeoJson.Core;
using _Absorber.Core.Utility.Extensions;
using _Absorber.Infrastructure.Maps.GeoJson.Abstract;
using Cysharp.Threading.Tasks;
using NetTopologySuite.Features;
using Newtonsoft.Json;
using UnityEngine;
using ZLogger;
using ILogger = Microsoft.Extensions.Logging.ILogger;

namespace _Absorber.Infrastructure.Maps.GeoJson.Manager
{
    [AbsLog(LogFilePath)]
    public partial class FeatureObjectFileRequester
    {
        private readonly Uri _filePath;
        private readonly bool _isDynamic;
        private FeatureCollection? _collection;
        private DynamicFeatureCollection? _dynamicCollection;

        private const string LegacyForcesIdentifier = "force";
        private const string LegacyForcesPropertyKey = "forces";

        public FeatureObjectFileRequester(string filePath, bool isDynamic = false)
        {
            // new Uri(string) throws for a relative or malformed path, so a bad path fails here at
            // construction rather than at download.
            _filePath = new Uri(filePath);
            _isDynamic = isDynamic;
        }
        
        private async UniTask<DynamicFeatureCollection?> DownloadFeatures(CancellationToken token = default)
        {
            // Only a successful download sets _dynamicCollection, so a non-dynamic requester keeps
            // retrying after failures until one succeeds.
            if (!_isDynamic && _dynamicCollection is not null) return _dynamicCollection;
            using var client = new DnsHttpClient();
            var json = await client.GetAsString(_filePath, token);
            if (string.IsNullOrEmpty(json))
            {
                Logger.ZLogDebug($"Json at {_filePath} could not be downloaded!");
                return null;
            }
            
            // _collection is overwritten before the null check, so a failed parse clears it while
            // the last good _dynamicCollection stays.
            _collection = await json.DeserializeAsync(token);

            if (_collection is null)
            {
                Logger.ZLogError($"Json at {_filePath} is invalid!");
                return null;
            }
            
            // Ids are generated before conversion, so the dynamic collection is built from
            // features that already carry them.
            _collection.GenerateOptionalIds();
            _dynamicCollection = _collection.ToDynamicFeatureCollection();
            
            return _dynamicCollection;
        }


        /// <summary>
        /// No download starts here; DownloadFeatures runs only when the promise invokes the
        /// delegate.
        /// </summary>
        public UniPromise<DynamicFeatureCollection?> GetDownloadPromise(CancellationToken token = default)
            => new UniPromise<DynamicFeatureCollection?>(() => DownloadFeatures(token));

        #region Logger

        private static ILogger Logger => _loggerLazy.Value;
        private static Lazy<ILogger> _loggerLazy = new Lazy<ILogger>(() => ZLog.GetLogger<FeatureObjectFileRequester>());
        
        [UnityEngine.RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void OnRuntimeInitializeOnLoadMethod()
        {
            if (_loggerLazy.IsValueCreated)
            {
                _loggerLazy = new Lazy<ILogger>(() => ZLog.GetLogger<FeatureObjectFileRequester>());
            }
        }
        #endregion
    }
}

/*
 * Downloads one Mapillary image sequence and returns its images in sequence order.
 * GetSequenceFromApi sends two GET requests, one after the other: one for image content with
 * selected fields, filtered by sequence id, and one for the ordered list of image ids. It then
 * sorts the content by each image's position in that id list. Both URLs are fixed in the
 * constructor. Dispose cancels the shared token, which makes a pending call return null.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using _Absorber.Core.Extensions.Logging;
using Cysharp.Threading.Tasks;
using Microsoft.Extensions.Logging;
using ILogger = Microsoft.Extensions.Logging.ILogger;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Networking;
using ZLogger;

namespace _Absorber.Infrastructure.Maps.Mapillary.ImageRequester
{
    [AbsLog]
    public class MapillarySequenceRequester : System.IDisposable
    {
        public MapillarySequenceRequester(string sequenceId)
        {
            this.SequenceId = sequenceId;
            // The result has the form base?access_token=…&fields=…&sequence_ids=<id>, so the id is
            // always the last query value.
            SequenceContentUrl = $@"{BaseContentUrl}{AccessToken}{Fields}{Filter}{sequenceId}";
            SequenceIdsUrl = $"{BaseIdsUrl}{AccessToken}&sequence_id={sequenceId}";
            _cts = new CancellationTokenSource();
        }

        /// <summary>
        /// Get the entire scene from API.
        /// </summary>
        public async UniTask<IEnumerable<MapillaryImageRequester.ResponseSchema>> GetSequenceFromApi()
        {
            // Get the download handler for each request type
            UniTask<(bool, UnityWebRequest)> sequenceCheck =
                UnityWebRequest.Get(SequenceContentUrl)
                    .SendWebRequest().WithCancellation(_cts.Token)
                    .SuppressCancellationThrow();
            // The second request is sent only after this one finishes, so total time is the sum of
            // both round trips.
            var contentRequest = await sequenceCheck;
            sequenceCheck =
                UnityWebRequest.Get(SequenceIdsUrl)
                    .SendWebRequest().WithCancellation(_cts.Token)
                    .SuppressCancellationThrow();
            var idRequests = await sequenceCheck;

            // Uninit cases
            if (contentRequest.Item1 || idRequests.Item1)
            {
                Logger.ZLogWarning($"Request to download {BaseContentUrl} for sequence {SequenceId} was destroyed by Unity!");
                return null;
            }

            if (contentRequest.Item2.result != UnityWebRequest.Result.Success ||
                idRequests.Item2.result != UnityWebRequest.Result.Success)
            {
                Logger.ZLogWarning(
                    $"Encountered error downloading from {BaseContentUrl} for sequence {SequenceId}: {contentRequest.Item2.result} {contentRequest.Item2.responseCode}");
                return null;
            }

            // Get the downloaded image schemas
            var requestDownloadHandler = contentRequest.Item2.downloadHandler;
            var downloadJson = requestDownloadHandler.text;
            var requestIdOrderDownloadHandler = idRequests.Item2.downloadHandler;
            var requestIdOrderDownloadJson = requestIdOrderDownloadHandler.text;

            var downloadResponseSchema = JsonConvert.DeserializeObject<SequenceResponseSchema>(downloadJson);
            var idOrderDownloadResponseSchema =
                JsonConvert.DeserializeObject<IdOrderResponseSchema>(requestIdOrderDownloadJson);

            // If either payload fails to parse or lacks data, this returns the content unsorted,
            // or null if the content itself is missing.
            if (idOrderDownloadResponseSchema?.Data == null || downloadResponseSchema?.Data == null)
            {
                return downloadResponseSchema?.Data;
            }

            // Get the correct order for the content data by using the ids ordering.
            var idsOrder = idOrderDownloadResponseSchema.Data.ToList();
            // Maps each image id to its index in the ordered id list. If an id repeats, its last
            // index wins.
            var radixDict = new Dictionary<string, int>();

            for (var idx = 0; idx < idsOrder.Count; idx++)
            {
                // ElementAt on a List indexes directly, so this loop stays linear.
                radixDict[idsOrder.ElementAt(idx).ID] = idx;
            }

            var contentsOrder = downloadResponseSchema.Data.ToList();

            // Sorts by each image's rank. For example, ranks {A:0, B:1, C:2} turn content [C, A,
            // B] into [A, B, C].
            contentsOrder.Sort((a,
                b) => radixDict[a.ImageId].CompareTo(radixDict[b.ImageId]));

            return contentsOrder;
        }

        public string SequenceId { get; }
        public string SequenceContentUrl { get; }

        public string SequenceIdsUrl { get; }

        public void Dispose()
        {
            // Cancelling makes both awaited requests finish with Item1 set, so GetSequenceFromApi
            // returns null.
            _cts.Cancel();
        }

        private readonly CancellationTokenSource _cts;
        private const string BaseContentUrl = @"https://graph.mapillary.com/images?";
        private const string BaseIdsUrl = @"https://graph.mapillary.com/image_ids?";

        private const string AccessToken = $@"access_token=<MAPILLARY_ACCESS_TOKEN>";
        private const string Fields = "&fields=thumb_1024_url,geometry,computed_compass_angle,sequence,width,height";
        private const string Filter = "&sequence_ids=";

        /// <summary>
        /// Wraps the content response's top-level "data" array of image records.
        /// </summary>
        private class SequenceResponseSchema
        {
            [JsonProperty("data")]
            public IEnumerable<MapillaryImageRequester.ResponseSchema> Data { get; set; }
        }

        private class IdResponseSchema
        {
            [JsonProperty("id")]
            public string ID;
        }

        /// <summary>
        /// Wraps the id response's top-level "data" array, whose order defines the sequence order.
        /// </summary>
        private class IdOrderResponseSchema
        {
            [JsonProperty("data")]
            public IEnumerable<IdResponseSchema> Data;
        }


        private static ILogger Logger => _loggerLazy.Value;

        private static System.Lazy<ILogger> _loggerLazy = new(() => ZLog.GetLogger<MapillarySequenceRequester>());

        /// <summary>
        /// In Unity this runs before scenes load in each play session. It swaps the Lazy only if a
        /// logger was already created, so a logger cached in static state from an earlier run is
        /// not reused.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void OnRuntimeInitializeOnLoadMethod()
        {
            if (_loggerLazy.IsValueCreated) _loggerLazy = new System.Lazy<ILogger>(() => ZLog.GetLogger<MapillarySequenceRequester>());
        }
    }
}

/*
 * Fetches the metadata of one street-level image by its id, either from the Mapillary Graph API
 * when online or from a local file server when offline, then downloads that image as a texture.
 * GetContentUrlFromApi requests the JSON metadata once and caches it in _responseSchema.
 * DownloadImage, GetImageAzimuth and GetAspectRatio all read that cache, but only DownloadImage
 * will fetch it when it is missing. Both the metadata request and the image request go through
 * SendAsync under one CancellationTokenSource, so Dispose stops whichever is pending.
 */
using System;
using System.Threading;
using _Absorber.Core.Extensions.Logging;
using Newtonsoft.Json;
using Cysharp.Threading.Tasks;
using Sirenix.Serialization;
using _Absorber.Settings.Raw;
using Microsoft.Extensions.Logging;
using ILogger = Microsoft.Extensions.Logging.ILogger;
using UnityEngine;
using UnityEngine.Networking;
using ZLogger;


namespace _Absorber.Infrastructure.Maps.Mapillary.ImageRequester
{
    [AbsLog]
    public class MapillaryImageRequester : IDisposable
    {
        public string Id { get; }
        /// <summary>
        /// Set once in the constructor, and empty when offline with no file server configured.
        /// </summary>
        public string TargetUrl { get; }

        private const string BaseUrl = "https://graph.mapillary.com/";
        private const string AccessToken = "?access_token=YOUR_MAPILLARY_ACCESS_TOKEN";
        /// <summary>
        /// The response fills computed_rotation and id only if the server returns them without
        /// being asked, because they are not in this field list.
        /// </summary>
        private const string Fields = "&fields=thumb_1024_url,geometry,computed_compass_angle,sequence,width,height,is_pano";
        
        /// <summary>
        /// Width and Height default to 1, so a response without them gives an aspect ratio of 1.
        /// </summary>
        [Serializable]
        public class ResponseSchema
        {
            [JsonProperty("thumb_1024_url"), OdinSerialize] public string ImageUrl { get; set; }
            [JsonProperty("computed_rotation"), OdinSerialize] public float[] ImageRotation { get; set; }
            [JsonProperty("computed_compass_angle"), OdinSerialize] public float ImageCompassRotation { get; set; }
            [JsonProperty("id"), OdinSerialize] public string ImageId { get; set; }
            [JsonProperty("sequence"), OdinSerialize] public string SequenceId { get; set; }
            [JsonProperty("geometry"), OdinSerialize] public MapillaryComputedGeometry Geometry { get; set; }
            [JsonProperty("is_pano"), OdinSerialize] public bool IsPano { get; set; }
            [JsonProperty("width"), OdinSerialize] public float Width { get; set; } = 1f;
            [JsonProperty("height"), OdinSerialize] public float Height { get; set; } = 1f;
        }

        private readonly CancellationTokenSource _cts;
        private ResponseSchema _responseSchema;
        private readonly bool _isOnline;

        public MapillaryImageRequester(string id, bool online = true)
        {
            Id = id;
            _isOnline = online;

            if (_isOnline)
            {
                TargetUrl = BaseUrl + id + AccessToken + Fields;
            }
            else
            {
                if (DataPath.FileServerPathUri != null)
                {
                    var builder = new UriBuilder(new Uri(DataPath.FileServerPathUri, $"/GetImageMetadata/{id}/"))
                    {
                        Port = 8083
                    };
                    TargetUrl = builder.ToString();
                }
                else
                {
                    // _responseSchema stays null, so every later call still tries the metadata
                    // request with this empty URL.
                    TargetUrl = "";
                    Logger.ZLogError($"MapillaryImageRequester does not have a valid Uri!");
                    _responseSchema = null;
                }
            }

            // Created in both branches, because SendAsync always uses its token.
            _cts = new CancellationTokenSource();
        }

        /// <summary>
        /// Returns null if the metadata can't be fetched or has no thumbnail URL. It requests a
        /// non-readable texture, so the pixels are not kept on the CPU.
        /// </summary>
        public async UniTask<Texture2D> DownloadImage()
        {
            if (_responseSchema == null)
            {
                await GetContentUrlFromApi();
            }
            var url = _responseSchema?.ImageUrl;
            if (_responseSchema == null || string.IsNullOrEmpty(url))
            {
                return null;
            }

            // The texture is taken out with GetContent before the using block disposes the
            // request.
            using var request = UnityWebRequestTexture.GetTexture(url, true);
            var webRequest = await SendAsync(request, url);
            if (webRequest == null)
            {
                return null;
            }
            
            return DownloadHandlerTexture.GetContent(webRequest);
        }

        /// <summary>
        /// Never fetches anything and stays null until metadata has been loaded.
        /// </summary>
        public float? GetImageAzimuth()
        {
            return _responseSchema == null
                ? null
                : (float) _responseSchema.ImageCompassRotation;
        }

        /// <summary>
        /// For example, a width of 1024 and a height of 768 gives about 1.333.
        /// </summary>
        public float? GetAspectRatio()
        {
            return _responseSchema == null
                ? null
                : (_responseSchema?.Width ?? 1f) / (_responseSchema?.Height ?? 1f);
        }

        /// <summary>
        /// A result that is not null is cached, so later calls send no request. A failure leaves
        /// the cache null, so the next call tries again.
        /// </summary>
        public async UniTask<ResponseSchema> GetContentUrlFromApi()
        {
            if (_responseSchema != null)
            {
                return _responseSchema;
            }
            
            var safeUrl = TargetUrl.Split('?')[0];
            using var getResponse = UnityWebRequest.Get(TargetUrl);
            var webRequest = await SendAsync(getResponse, safeUrl);
            if (webRequest == null)
            {
                return null;
            }

            var data = webRequest.downloadHandler.text;
            _responseSchema = JsonConvert.DeserializeObject<ResponseSchema>(data);
            // The offline server answers with an image URL that MakeRespRelative resolves against
            // the file server base.
            if (!_isOnline && _responseSchema != null)
            {
                MakeRespRelative(_responseSchema);
            }
            return _responseSchema;
        }

        /// <summary>
        /// Sends the request under the shared token, so Dispose cancels both the metadata and the
        /// image request. Null, with a warning naming logUrl, when it fails or is cancelled.
        /// </summary>
        private async UniTask<UnityWebRequest> SendAsync(UnityWebRequest request, string logUrl)
        {
            bool cancelled;
            UnityWebRequest webRequest;
            try
            {
                (cancelled, webRequest) = await request.SendWebRequest().WithCancellation(_cts.Token).SuppressCancellationThrow();
            }
            catch (UnityWebRequestException)
            {
                // The exception path has no returned request, so the status comes from the
                // original request object.
                Logger.ZLogWarning($"Encountered error downloading from {logUrl}: {request.result} {request.responseCode}");
                return null;
            }
            if (cancelled)
            {
                // Destroyed by Unity
                Logger.ZLogWarning($"Request to download {logUrl} was destroyed by Unity!");
                return null;
            }
            if (webRequest.result != UnityWebRequest.Result.Success)
            {
                // Error occured
                Logger.ZLogWarning($"Encountered error downloading from {logUrl}: {webRequest.result} {webRequest.responseCode}");
                return null;
            }
            return webRequest;
        }

        /// <summary>
        /// The token stays cancelled, so any request made after this also returns null at once.
        /// </summary>
        public void Dispose()
        {
            _cts.Cancel();
        }

        /// <summary>
        /// A relative ImageUrl such as "images/x.jpg" becomes an absolute URL on the file server.
        /// Nothing changes when no server is configured.
        /// </summary>
        private static void MakeRespRelative(ResponseSchema schema)
        {
            if (DataPath.FileServerPathUri == null)
            {
                return;
            }

            var result = new Uri(DataPath.FileServerPathUri, schema.ImageUrl);
            schema.ImageUrl = result.AbsoluteUri;
        }
        
        private static Lazy<ILogger> _loggerLazy = new(() => ZLog.GetLogger<MapillaryImageRequester>());
        private static ILogger Logger => _loggerLazy.Value;

        /// <summary>
        /// Runs at subsystem registration on each play start. Replacing a Lazy whose logger was
        /// already created makes the next Logger access fetch a new logger, instead of keeping the
        /// one stored in the static field from an earlier run.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void OnRuntimeInitializeOnLoadMethod()
        {
            if (_loggerLazy.IsValueCreated)
            {
                _loggerLazy = new Lazy<ILogger>(() => ZLog.GetLogger<MapillaryImageRequester>());
            }
        }
    }
}

/*
 * Fetches Google map tile images by first opening a session with Google's createSession endpoint
 * and then building tile URLs that carry the returned session. The constructor starts GetSession
 * without awaiting it. GetSession reads the settings from the layer definition, or uses satellite
 * defaults, and posts them through GetSessionToken. On success it builds the URL formatter and
 * raises StateChanged with Running; when no token comes back it raises Stopped. Each tile request
 * treats a null formatter as "no session yet" and retries GetSession under a five-second limit
 * before using the base fetch. Every failure is returned as null.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.Maps.Tiles.Texture;
using _Absorber.Core.Services.Definition;
using _Absorber.Core.Utility.UriTemplate;
using _Absorber.Infrastructure.Maps.Services.Tiles.Texture.Providers.Abstract;
using Cysharp.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using Sirenix.Serialization;
using UnityEngine;
using UnityEngine.Networking;
using ZLogger;

namespace _Absorber.Infrastructure.Maps.Services.Tiles.Texture.Providers
{
    [AbsLog]
    public class GoogleTextureTileProvider : AbstractWebMercatorTextureTileProvider
    {
        /// <summary>
        /// Shape of the createSession JSON reply. Only Session is read, by GetSessionToken. The
        /// other fields are deserialized but not used here.
        /// </summary>
        [Serializable]
        private struct GoogleApiResponseSchema
        {
            [JsonProperty("session"), OdinSerialize]
            public string Session { get; set; }

            [JsonProperty("expiry"), OdinSerialize]
            public string Expiry { get; set; }

            [JsonProperty("tileWidth"), OdinSerialize]
            public int TileWidth { get; set; }

            [JsonProperty("tileHeight"), OdinSerialize]
            public int TileHeight { get; set; }

            [JsonProperty("imageFormat"), OdinSerialize]
            public string ImageFormat { get; set; }
        }

        /// <summary>
        /// Settings for Google's Map Tile API createSession endpoint.
        /// </summary>
        /// <remarks>
        /// Only some parameters are documented here, and those that are not, are hidden in the inspector.
        /// For more details, see <a href="https://developers.google.com/maps/documentation/tile/session_tokens">Google Maps Platform Documentation</a>.
        /// </remarks>
        [Serializable]
        public struct GoogleTextureTileSettings
        {
            /// <summary>
            /// Defaults used when no arguments are given: region "IL", satellite map, 2x scale, and
            /// no overlay or layer types. Language follows the application settings manager if it
            /// exists: Hebrew gives "he-IL" and any other language gives "en-US". With no manager
            /// the language is "en-US". Like any struct constructor, this one does not run for
            /// default(GoogleTextureTileSettings).
            /// </summary>
            public GoogleTextureTileSettings()
            {
                Overlay = null;
                LayerTypes = null;
                Region = "IL";

                if (_Absorber.Core.Singleton.MonoBehaviourSingleton<_Absorber.Infrastructure.Managers.ApplicationSettings.ApplicationSettingsManager>.Instance != null)
                {
                    var lang = _Absorber.Core.Singleton.MonoBehaviourSingleton<_Absorber.Infrastructure.Managers.ApplicationSettings.ApplicationSettingsManager>.Instance.Language;
                    Language = lang == UnityEngine.SystemLanguage.Hebrew ? "he-IL" : "en-US";
                }
                else
                {
                    Language = "en-US";
                }
                MapType = GoogleMapType.Satellite;
                Scale = GoogleMapZoom.ScaleFactor2X;
            }

            /// <summary>
            /// Overlay, layer types and scale stay null unless supplied, and an empty layer set
            /// counts as not supplied. NullValueHandling.Ignore then drops them from the JSON. For
            /// example, new GoogleTextureTileSettings(GoogleMapType.Satellite) posts only mapType
            /// "satellite", language "en-US", region "IL" and highDpi true.
            /// </summary>
            public GoogleTextureTileSettings(
                GoogleMapType mapType,
                HashSet<GoogleLayerTypes> layerType = null,
                string language = "en-US",
                string region = "IL",
                bool? overlay = null,
                GoogleMapZoom? scaleFactor = null
            )
            {
                Language = language;
                Region = region;
                MapType = mapType;
                if (overlay != null)
                {
                    Overlay = (bool)overlay;
                }

                if (layerType != null && layerType.Any())
                {
                    // Copies the caller's set, so later changes to that set do not reach these
                    // settings.
                    LayerTypes = layerType.ToHashSet();
                }

                if (scaleFactor != null)
                {
                    Scale = (GoogleMapZoom)scaleFactor;
                }
            }

            [JsonProperty("mapType"), OdinSerialize]
            public GoogleMapType MapType { get; private set; }

            [JsonProperty("language"), OdinSerialize]
            public string Language { get; private set; }

            [JsonProperty("region"), OdinSerialize]
            public string Region { get; private set; }

            [JsonProperty("layerTypes", NullValueHandling = NullValueHandling.Ignore), OdinSerialize]
            public HashSet<GoogleLayerTypes> LayerTypes { get; private set; }

            [JsonProperty("overlay", NullValueHandling = NullValueHandling.Ignore), OdinSerialize]
            public bool? Overlay { get; private set; }

            [JsonProperty("scale", NullValueHandling = NullValueHandling.Ignore), OdinSerialize]
            public GoogleMapZoom? Scale { get; private set; }

            /// <summary>
            /// Always true and still written to the JSON, because the serializer's default handling
            /// includes values that equal DefaultValue.
            /// </summary>
            [JsonProperty("highDpi"), HideInInspector, DefaultValue(true)]
            public bool HighDpi => true;
        }

        /// <summary>
        /// The StringEnumConverter writes the EnumMember strings, for example LayerRoadmap as
        /// "layerRoadmap".
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        public enum GoogleLayerTypes : byte
        {
            [EnumMember(Value = "layerRoadmap")]
            LayerRoadmap,

            [EnumMember(Value = "layerStreetview")]
            LayerStreetview,

            [EnumMember(Value = "layerTraffic")]
            LayerTraffic,
        }

        [JsonConverter(typeof(StringEnumConverter))]
        public enum GoogleMapType
        {
            [EnumMember(Value = "roadmap")]
            Roadmap,

            [EnumMember(Value = "satellite")]
            Satellite,

            [EnumMember(Value = "terrain")]
            Terrain,
        }

        /// <summary>
        /// These members have no EnumMember attribute, so the converter writes the member names
        /// themselves, such as "ScaleFactor2X".
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        public enum GoogleMapZoom
        {
            ScaleFactor1X,
            ScaleFactor2X,
            ScaleFactor4X,
        }

        /// <summary>
        /// GetSessionToken puts the API key into {0} with string.Format.
        /// </summary>
        private const string PostUrlFormat = "https://tile.googleapis.com/v1/createSession?key={0}";
        private const string ContentType = "application/json";

        /// <summary>
        /// Upper bound that the tile methods wait for a session before giving up on that tile.
        /// </summary>
        private readonly TimeSpan _sessionGetTimeout = TimeSpan.FromMilliseconds(5000);
        private bool _hasKey;
        private readonly TextureLayerDefinition _definition;
        /// <summary>
        /// Null until a session succeeds, and set back to null when GetSession throws. The tile
        /// methods use it as the "session ready" check.
        /// </summary>
        private MercatorUrlTemplateFormatter _formatter;

        public GoogleTextureTileProvider(TextureLayerDefinition definition) : base(definition)
        {
            _definition = definition;
            // Fire-and-forget: any exception is caught and logged inside GetSession.
            GetSession().Forget();
        }

        /// <summary>
        /// Stops overlapping session requests. A call made while another is in flight returns at
        /// once and does not wait for the first. The finally block clears the flag even when the
        /// request fails.
        /// </summary>
        private bool _isGettingSession;
        private async UniTask GetSession()
        {
            if (_isGettingSession)
            {
                return;
            }

            _isGettingSession = true;
            try
            {
                // Data is turned into the settings struct with JToken.ToObject. Without Data, the
                // request uses satellite with the default parameters of the other constructor.
                var settingsSchema = _definition.Data?.ToObject<GoogleTextureTileSettings>() ?? new GoogleTextureTileSettings(GoogleMapType.Satellite);

                var sessionToken = await GetSessionToken(settingsSchema);

                // A null token covers a missing key, a failed request, an empty body and any
                // exception in GetSessionToken.
                if (sessionToken == null)
                {
                    StateChanged?.Invoke(Core.Services.Abstract.ServiceState.Stopped);
                    return;
                }
                
                StateChanged?.Invoke(Core.Services.Abstract.ServiceState.Running);
                // The token starts with "&", so it is appended to the end of the template as one
                // more query parameter.
                _formatter = new MercatorUrlTemplateFormatter(_definition.UriTemplate + sessionToken, _definition.ApiKey);

                var requestType = _formatter.FormatExample();
                Logger.ZLogInformation($"[Services] {_definition.ServiceName}'s service requesting with {requestType}");
            }
            catch (Exception e)
            {
                Logger.ZLogWarning($"Failed to get session token: {e}");
                _formatter = null;
            }
            finally
            {
                _isGettingSession = false;
            }
        }

        public async override UniTask<byte[]> GetTileData(int x, int y, int z, CancellationToken cancellationToken)
        {
            try
            {
                if (_formatter != null)
                {
                    return await base.GetTileData(x, y, z, cancellationToken);
                }
                // TimeoutWithoutException returns true when the five seconds run out. That tile
                // then returns null, while the session request itself is not cancelled.
                var timedOut = await GetSession().TimeoutWithoutException(_sessionGetTimeout);
                if (timedOut)
                {
                    return null;
                }
                return await base.GetTileData(x, y, z, cancellationToken);
            }
            catch
            {
                // Any exception, cancellation included, becomes a null tile instead of reaching
                // the caller.
                return null;
            }
        }
        
        public async override UniTask<Texture2D> GetTileDataAsTexture(int x, int y, int z, CancellationToken cancellationToken)
        {
            try
            {
                if (_formatter == null)
                {
                    // Unlike GetTileData, this uses Timeout, which throws on expiry. The catch
                    // below turns that into null.
                    await GetSession().Timeout(_sessionGetTimeout);
                }
                return await base.GetTileDataAsTexture(x, y, z, cancellationToken);
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Returns "&amp;session=&lt;value&gt;" on success and null on any failure. If the reply
        /// has no session field, the result is "&amp;session=".
        /// </summary>
        private async UniTask<string> GetSessionToken(GoogleTextureTileSettings settingsSchema)
        {
            var key = _definition?.ApiKey;
            if (key == null)
            {
                return null;
            }

            // UnityWebRequest has to be created and sent on Unity's main thread, so the work moves
            // there before the request.
            await UniTask.SwitchToMainThread();

            var url = string.Format(PostUrlFormat, key);
            var postJson = JsonConvert.SerializeObject(settingsSchema);
            Logger.ZLogDebug($"Sending Google Post {postJson}");
            try
            {
                // Posts the serialized settings as a raw JSON body. The using declaration disposes
                // the request when the method exits.
                using var www = UnityWebRequest.Post(url, postJson, ContentType);
                await www.SendWebRequest();

                if (www.result != UnityWebRequest.Result.Success)
                {
                    return null;
                }
                var response = www.downloadHandler.text;
                if (string.IsNullOrEmpty(response))
                {
                    return null;
                }
                var responseData = JsonConvert.DeserializeObject<GoogleApiResponseSchema>(response);
                _hasKey = true;
                return $"&session={responseData.Session}";
            }
            catch (Exception)
            {
                return null;
            }
        }

        protected override string FormatUrl(int x, int y, int z)
        {
            // Until a session exists, this returns an empty string instead of a URL.
            return _formatter?.Format(x, y, z) ?? string.Empty;
        }

        /// <summary>
        /// Raised only from GetSession, once per completed session attempt that returns or rejects
        /// a token.
        /// </summary>
        public override event Action<Core.Services.Abstract.ServiceState> StateChanged;

        private static Microsoft.Extensions.Logging.ILogger Logger => _loggerLazy.Value;

        private static Lazy<Microsoft.Extensions.Logging.ILogger> _loggerLazy =
            new Lazy<Microsoft.Extensions.Logging.ILogger>(() => ZLog.GetLogger<GoogleTextureTileProvider>());

        /// <summary>
        /// SubsystemRegistration runs on each entry to play mode, even when domain reload is off. A
        /// logger created in an earlier session is replaced by a fresh lazy one.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void OnRuntimeInitializeOnLoadMethod()
        {
            if (_loggerLazy.IsValueCreated)
            {
                _loggerLazy = new Lazy<Microsoft.Extensions.Logging.ILogger>(() => ZLog.GetLogger<GoogleTextureTileProvider>());
            }
        }
    }
}

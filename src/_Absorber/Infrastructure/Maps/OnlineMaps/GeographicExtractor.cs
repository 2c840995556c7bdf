/*
 * Downloads map tiles from an equal-angle latitude/longitude grid (twice as many columns as rows,
 * each tile spanning 180/2^z degrees) and resamples them into one square texture covering a
 * requested tile's latitude band. ExtractTexture converts the tile bounds to one or two grid rows,
 * downloads them in parallel with a 40 second timeout, then builds the output on the GPU through a
 * compute shader when supported, or pixel by pixel on the CPU otherwise. Downloaded source
 * textures are destroyed on every path that returns from ExtractTexture after the downloads
 * finish. Static state holds the shader, a render texture pool sized to the last tile resolution,
 * and a five second warning cooldown flag.
 */
using System;
using Microsoft.Extensions.Logging;
using Microsoft.Geospatial;
using Cysharp.Threading.Tasks;
using System.Net.Mime;
using _Absorber.Core.Extensions;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.ObjectPool;
using _Absorber.Core.Utility.UriTemplate;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Rendering;
using Debug = UnityEngine.Debug;
using Object = UnityEngine.Object;
using ZLogger;

namespace _Absorber.Infrastructure.Maps.OnlineMaps
{
    /// <summary>
    /// All members are static, so the shader, pool and cooldown flag are shared by every extraction
    /// running at the same time.
    /// </summary>
    [AbsLog]
    public class GeographicExtractor
    {
        /// <summary>
        /// Shader property IDs are resolved once so the compute path can bind textures and ints
        /// without string lookups per call.
        /// </summary>
        private static readonly int SouthTileId = Shader.PropertyToID("SouthTile");
        private static readonly int NorthTileId = Shader.PropertyToID("NorthTile");
        private static readonly int ResultId = Shader.PropertyToID("Result");
        private static readonly int ResolutionId = Shader.PropertyToID("Resolution");
        private static readonly int StartPixelId = Shader.PropertyToID("StartPixel");
        private static readonly int PixelCountId = Shader.PropertyToID("PixelCount");

        private static int _kernel;
        private static ComputeShader _shader;

        /// <summary>
        /// The pool is rebuilt whenever the incoming tile width differs from _poolRes, so render
        /// textures of a stale size are never handed to the shader.
        /// </summary>
        private static RenderTextureDescriptor _renderTextureDescriptor;
        private static int _poolRes;
        private static RenderTexturePool _renderTexturePool;

        /// <summary>
        /// Set after a failure warning is logged and cleared five seconds later by
        /// ResetLogCooldown, so a burst of failures produces at most one warning per window.
        /// </summary>
        private static bool _usedLogMessage;

        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.AfterSceneLoad)]
        public static void AfterSceneLoad()
        {
            // Resetting _poolRes to 0 means the first compute extraction always rebuilds the pool.
            _shader = Resources.Load<ComputeShader>("GeographicExtractor");
            _poolRes = 0;
        }

        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void OnRuntimeInitializeOnLoadMethod()
        {
            // The logger is replaced only if one was already created, so a logger from an earlier
            // play session, which can survive when statics are not reset, is not reused.
            if (_loggerLazy.IsValueCreated) {
                _loggerLazy = new Lazy<Microsoft.Extensions.Logging.ILogger>(() => ZLog.GetLogger<GeographicExtractor>());
            }
        }

        private static async UniTaskVoid ResetLogCooldown()
        {
            await UniTask.WaitForSeconds(5);
            _usedLogMessage = false;
        }

        public static async UniTask<Texture2D> ExtractTexture(TileId tileId, MercatorUrlTemplateFormatter formatter, System.Threading.CancellationToken token = default)
        {
            var tilePosition = tileId.ToTilePosition();
            // The source grid is queried one level coarser than the tile; levels where that gives
            // 2 or less return null without downloading.
            var zoom = (short)(tilePosition.LevelOfDetail.Value - 1);
            if (zoom <= 2) return null;
            
            tileId.CalculateBounds(out var lonLower, out var lonUpper, out var latLower, out var latUpper);
            
            // Both rows are looked up at the lower longitude, so only the latitude decides whether
            // the band spans one grid row or two.
            var southTilePosition = LatLonToGeoTile(latLower, lonLower, zoom);
            var northTilePosition = LatLonToGeoTile(latUpper, lonLower, zoom);

            // The task stored as southTextureTask downloads the north tile position; it is started
            // here so the single-row branch can await it alone.
            var southTextureTask = DownloadTexture(formatter, northTilePosition, token);
            bool isTimeout;
            Texture2D southTexture, northTexture;
            // When the band crosses a row boundary a second download runs alongside, and the
            // WhenAll tuple is deconstructed in the order the tasks are passed in.
            if (northTilePosition.Y != southTilePosition.Y) {
                (isTimeout, (northTexture, southTexture)) = await (UniTask.WhenAll(DownloadTexture(formatter, southTilePosition, token), southTextureTask)
                                                                           .TimeoutWithoutException(TimeSpan.FromSeconds(40))
                                                                           .AttachExternalCancellation(token));
            }
            else {
                (isTimeout, northTexture) = await southTextureTask
                                                  .TimeoutWithoutException(TimeSpan.FromSeconds(40))
                                                  .AttachExternalCancellation(token);
                // With a single row both names refer to the same texture, and DestroySources is
                // still called with it twice.
                southTexture = northTexture;
            }

            // Any timeout, missing texture or cancellation returns null; during the cooldown the
            // sources are destroyed without logging.
            if (isTimeout || northTexture == null || southTexture == null || token.IsCancellationRequested) {
                if (_usedLogMessage) {
                    DestroySources(southTexture, northTexture);
                    return null;
                }
                // Logging is moved to the main thread because the awaits above may resume
                // elsewhere.
                await UniTask.SwitchToMainThread();
                Logger.ZLogWarning($"Geographic extractor failed for tile {tileId} on url {formatter.Template}\n" +
                                   $"IsTimeout: {isTimeout}, IsNorthNull {northTexture == null}, IsSouthNull {southTexture == null}, IsCancelled {token.IsCancellationRequested}");
                _usedLogMessage = true;
                ResetLogCooldown().Forget();
                DestroySources(southTexture, northTexture);
                return null;
            }

            // The compute path needs SystemInfo.supportsComputeShaders; the CPU fallback produces
            // an RGB24 texture with mirror wrapping instead of RGBA32 with clamp.
            var extractTextureTask = SystemInfo.supportsComputeShaders ? ExtractTextureWithCompute(latUpper, latLower,
                                          zoom, northTilePosition.Y, southTexture, northTexture) :
                                      ExtractTexture(latUpper, latLower,
                                          zoom, northTilePosition.Y, southTexture, northTexture);
            var result = await extractTextureTask;
            // Sources are destroyed only after the result has been built, since both paths read
            // from them.
            DestroySources(southTexture, northTexture);
            return result;
        }

        private static void DestroySources(Texture2D southTexture, Texture2D northTexture)
        {
            if (southTexture != null) Object.DestroyImmediate(southTexture);
            if (northTexture != null) Object.DestroyImmediate(northTexture);
        }

        private static UniTask<Texture2D> ExtractTexture(double northLat, double southLat, short zoom,
            int southTileId, Texture2D southTexture, Texture2D northTexture)
        {
            if (northTexture == null || southTexture == null) {
                return UniTask.FromResult<Texture2D>(null);
            }
            // The output is square with the north texture's width, assuming both tiles share that
            // resolution.
            var res = northTexture.width;
            
            Texture2D tex = new Texture2D(res, res, TextureFormat.RGB24, false)
            {
                name = $"{zoom} : {southTileId}",
                hideFlags = HideFlags.None,
                wrapMode = TextureWrapMode.Mirror,
                filterMode = FilterMode.Bilinear,
                anisoLevel = 0,
                mipMapBias = 0,
            };
            for (var i = 0; i < res; i++)
            {
                // Output row i samples the latitude interpolated linearly from northLat at i = 0
                // toward southLat, and LatToGeoPixel gives the grid row and the pixel within it.
                var latPixel = LatToGeoPixel(northLat + (southLat - northLat) * (i / (double)res), zoom, res);
                // The southTileId argument receives northTilePosition.Y from the caller; rows
                // whose grid row equals it read southTexture, all others northTexture.
                var curTile = latPixel.TileId == southTileId ? southTexture : northTexture;
                for (var j = 0; j < res; j++) {
                    // Both reads and writes flip the vertical index because Unity textures start
                    // at the bottom row while pixel offsets count from the top of a tile.
                    var pixel = curTile.GetPixel(j, res - latPixel.PixelId - 1);
                    var vec = new Vector4(pixel.r, pixel.g, pixel.b, pixel.a - 1);
                    // The vector is zero for opaque black, so pixels within about 0.01 per channel
                    // of (0,0,0,1) become transparent.
                    if (vec.sqrMagnitude <= 0.0001) {
                        pixel = Color.clear;
                    }
                    tex.SetPixel(j, res - i - 1, pixel);
                }
            }
            // No mipmaps are generated and the texture stays readable.
            tex.Apply(false, false);
            return UniTask.FromResult<Texture2D>(tex);
        }

        private static async UniTask<Texture2D> ExtractTextureWithCompute(double northLat, double southLat, short zoom, int southTileId, Texture2D southTexture, Texture2D northTexture)
        {
            if (northTexture == null || southTexture == null) {
                return null;
            }
            var res = northTexture.width;
            // Clear and Dispose on the old pool run only when one exists; the new pool matches the
            // tile resolution in ARGB32 linear.
            if (_renderTexturePool == null || res != _poolRes) {
                _renderTexturePool?.Clear();
                _renderTexturePool?.Dispose();
                _poolRes = res;
                _renderTexturePool = new RenderTexturePool(res,res, 0, RenderTextureFormat.ARGB32, RenderTextureReadWrite.Linear);
            }
            Texture2D tex = new Texture2D(res,res, TextureFormat.RGBA32, false, true)
            {
                name = $"{zoom} : {southTileId}",
                hideFlags = HideFlags.None,
                wrapMode = TextureWrapMode.Clamp,
                filterMode = FilterMode.Bilinear,
                anisoLevel = 0,
                mipMapBias = 0
            };
            var result = _renderTexturePool.Get();

            _shader.SetTexture(_kernel, SouthTileId, southTexture);
            _shader.SetTexture(_kernel, NorthTileId, northTexture);
            _shader.SetTexture(_kernel, ResultId, result);
            _shader.SetInt(ResolutionId, res);

            var startPixel = LatToGeoPixel(southLat, zoom, res);
            _shader.SetInt(StartPixelId, startPixel.PixelId); // starting pixel (bottom)

            var endPixel = LatToGeoPixel(northLat, zoom, res);
            // Example with res 256: start pixel 40 in row 5 and end pixel 200 in row 4 gives 40 +
            // (256 - 200) = 96; if both were in one row, 200 and 40, it gives 160.
            var pixelCount = startPixel.TileId != endPixel.TileId ? startPixel.PixelId + (res - endPixel.PixelId) : startPixel.PixelId - endPixel.PixelId;

            _shader.SetInt(PixelCountId, pixelCount);
            // Group counts are res divided by 8 with integer division.
            _shader.Dispatch(_kernel, res / 8, res / 8, 1);
  
            // The readback awaits GPU completion; if it reports an error, the texture is returned
            // without that data loaded.
            var request = await AsyncGPUReadback.Request(result, 0, TextureFormat.RGBA32);
            if (!request.hasError)
            {
                // LoadRawTextureData copies the raw bytes, so the float element type does not
                // change the RGBA32 layout.
                tex.LoadRawTextureData(request.GetData<float>());
                tex.Apply();
            }
            // The render texture goes back to the pool on both readback outcomes.
            _renderTexturePool.Release(result);
            return tex;
        }

        private static GeoTilePosition LatLonToGeoTile(double latInDegrees, double lonInDegrees, short z)
        {
            // Example z = 3: 16 columns and 8 rows of 22.5 degrees; latitude 45, longitude 10
            // gives column (190 / 22.5) = 8 and row (45 / 22.5) = 2.
            var xExtent = 1 << (z + 1);
            var yExtent = 1 << z;
            
            var pixelSize = 180.0 / yExtent;
            var pixelX = (int)((lonInDegrees + 180) / pixelSize);
            // Longitude 180 or latitude -90 land exactly on the far edge and are clamped into the
            // last column or row.
            if (pixelX >= xExtent) pixelX = xExtent - 1;
            
            var pixelY = (int)((90 - latInDegrees) / pixelSize);
            if (pixelY >= yExtent) pixelY = yExtent - 1;
            
            return new(pixelX, pixelY, z);
        }

        private static TilePixel LatToGeoPixel(double latInDeg, short z, int res)
        {
            var yExtent = 1 << z;
            var pixelSize = 180.0 / yExtent;
            // The integer part is the grid row counted down from latitude 90, and the fraction is
            // the position inside it.
            var precisionTileY = (90 - latInDeg) / pixelSize;

            // Example z = 3, res 256, latitude 50: 40 / 22.5 = 1.778, so row 1 and pixel (0.778 ×
            // 256) = 199, counted from the top of the tile.
            var pixelOffset = (int)((precisionTileY - Math.Floor(precisionTileY)) * res);

            return new((int)precisionTileY, pixelOffset);
        }

        private static async UniTask<Texture2D> DownloadTexture(MercatorUrlTemplateFormatter formatter, GeoTilePosition position, System.Threading.CancellationToken token)
        {
            var url = formatter.Format(position.X, position.Y, position.Z);
            // A null or empty URL from the formatter returns null so the caller reports the
            // failure as a missing texture.
            if (string.IsNullOrEmpty(url)) {
                Logger.ZLogWarning($"Failed to build url for tile {position}, resulting url from template {formatter.Template} was {url}");
                return await UniTask.FromResult<Texture2D>(null);
            }
            // The using declaration disposes the request when the method exits, after the texture
            // has been taken from its handler.
            using var request = UnityWebRequestTexture.GetTexture(url);
            var result = await request.SendWebRequest();
            if (result.result != UnityWebRequest.Result.Success) {
                await UniTask.SwitchToMainThread();
                Logger.ZLogError($"Error downloading texture! {result.responseCode}:{result.error}");
                return null;
            }
            
            var tex = DownloadHandlerTexture.GetContent(result);
            if (tex == null) {
                await UniTask.SwitchToMainThread();
                Logger.ZLogWarning($"Downloaded null texture from url {url}");
            }
            return tex;
        }

        /// <summary>
        /// ToString gives the z:x/y form used in the URL failure warning.
        /// </summary>
        private readonly record struct GeoTilePosition(int X, int Y, short Z)
        {
            public override string ToString() => $"(z:x/y):({Z}:{X}/{Y})";
        }

        /// <summary>
        /// TileId holds a grid row and PixelId a pixel offset from the top of that row's tile.
        /// </summary>
        private record struct TilePixel(int TileId, int PixelId);

        private static Microsoft.Extensions.Logging.ILogger Logger => _loggerLazy.Value;
        /// <summary>
        /// Created lazily on first use; OnRuntimeInitializeOnLoadMethod may replace it.
        /// </summary>
        private static Lazy<Microsoft.Extensions.Logging.ILogger> _loggerLazy = new(() => ZLog.GetLogger<GeographicExtractor>());
    }
}

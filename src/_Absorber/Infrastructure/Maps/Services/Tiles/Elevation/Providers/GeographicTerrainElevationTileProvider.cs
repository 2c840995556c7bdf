/*
 * Supplies elevation grids for Mercator tiles by downloading quantized-mesh terrain tiles laid out
 * on a latitude/longitude grid and resampling them. Each request takes a ticket that limits how
 * many run at once. It maps the Mercator tile's bounds to one or two geographic rows and fetches
 * those meshes off the main thread with a five-second timeout. It then builds Unity meshes on the
 * main thread for AltitudeMeshExtractor, and returns the heights shifted by the sea-level offset
 * and truncated to short.
 */
using System;
using System.IO.Compression;
using System.Linq;
using System.Net.Http;
using System.Threading;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.HttpClient.DnsClient;
using _Absorber.Core.Maps.QMesh;
using _Absorber.Core.Services.Abstract;
using _Absorber.Core.Services.Definition;
using _Absorber.Core.Utility.UriTemplate;
using _Absorber.Infrastructure.Maps.Services.Tiles.Elevation.Abstract;
using Cysharp.Threading.Tasks;
using Microsoft.Extensions.Logging;
using ILogger = Microsoft.Extensions.Logging.ILogger;
using Microsoft.Geospatial;
using UnityEngine;
using ZLinq;
using ZLogger;

namespace _Absorber.Infrastructure.Maps.Services.Tiles.Elevation.Providers;

[AbsLog]
public class
    GeographicTerrainElevationTileProvider : ElevationTileProviderBase
{
    private static Lazy<ILogger> _loggerLazy = new(ZLog.GetLogger<GeographicTerrainElevationTileProvider>);
    private readonly MercatorUrlTemplateFormatter _formatter;
    private const int MaxDownloadThreads = 5;
    /// <summary>
    /// _mutexIndex counts finished calls and _mutexPos hands out tickets; both are shared by every
    /// call on this instance.
    /// </summary>
    private int _mutexIndex;
    private int _mutexPos;

    public GeographicTerrainElevationTileProvider(ElevationLayerDefinition definition) : base(definition)
    {
        _formatter = new MercatorUrlTemplateFormatter(definition.UriTemplate, definition.ApiKey);
        // Falls back to 32 samples per side when the definition gives no resolution.
        TileResolution = definition.Resolution ?? 32;
    }

    public override event Action<ServiceState>? StateChanged;
    public override int TileResolution { get; }


    protected override async UniTask<short[]?> GetTileDataInternal(int x, int y, int z, double mslOffset,
        CancellationToken token = default)
    {
        // The ticket is taken before any await, so tickets follow call order.
        var pos = _mutexPos++;
        try
        {
            // A ticket may run once at most five tickets ahead of the finished count. With none
            // finished, tickets 0 to 5 proceed and ticket 6 waits.
            if (_mutexIndex + MaxDownloadThreads < pos)
            {
                // Polled once per Update frame; a cancelled wait returns null.
                await UniTask.WaitUntil(() => _mutexIndex + MaxDownloadThreads >= pos, PlayerLoopTiming.Update, cancellationToken: token);
                if (token.IsCancellationRequested) return null;
            }

            var tilePos = new TilePosition(new TileLevelOfDetail((short)z), x, y);
            var tileId = TileOperations.ToTileId(tilePos);
            // At level 0 this grid has two columns of 180 degrees. A level z-1 tile is therefore
            // 180/2^(z-1) = 360/2^z degrees wide, the same width as a Mercator tile at zoom z.
            var level = (short)(tilePos.LevelOfDetail.Value - 1);
            // Mercator zoom 6 and below yields no data; the finally block still counts this call
            // as finished.
            if (level <= 5) return null; // no need for these tiles
            await UniTask.SwitchToThreadPool();
            TileOperations.CalculateBounds(tileId, out var lonLeft, out var lonRight, out var latTop, out var latBottom);
            // Both positions use the left longitude, so they share a column and differ only in the
            // row holding each latitude.
            var topLeft = LatLonToGeoTile(latBottom, lonLeft, level);
            var bottomRight = LatLonToGeoTile(latTop, lonLeft, level);
            // Started here so that it runs alongside the second download when one is needed.
            var loadTopLeft = DownloadMesh(_formatter, bottomRight, token);
            
            
            bool timeout;
            QuantizedMesh? bottomLeft;
            QuantizedMesh? topRight;
            // The bounds fall in two rows. In the WhenAll result the first download becomes
            // topRight and the already started one becomes bottomLeft.
            if (topLeft.Y != bottomRight.Y)
            {
                (timeout, (topRight, bottomLeft)) = await UniTask.WhenAll(DownloadMesh(_formatter, topLeft, token), loadTopLeft)
                    .TimeoutWithoutException(TimeSpan.FromSeconds(5)).AttachExternalCancellation(token);
            }
            else
            {
                (timeout, bottomLeft) = await loadTopLeft.TimeoutWithoutException(TimeSpan.FromSeconds(5))
                    .AttachExternalCancellation(token);
                // With a single row both names hold the same mesh, so the equality check below
                // builds only one Unity Mesh.
                topRight = bottomLeft;
            }

            // Unity Mesh objects are created here on the main thread.
            await UniTask.SwitchToMainThread();
            if (timeout || bottomLeft is null || topRight is null)
            {
                return null;
            }

            var ( minH, maxH) = (bottomLeft.Value.Header.MinimumHeight,bottomLeft.Value.Header.MaximumHeight);
            var (minHT, maxHT) = (topRight.Value.Header.MinimumHeight,topRight.Value.Header.MaximumHeight);
            
            var left = new Mesh();
            left.vertices = bottomLeft.Value.GetUnityVertexData()!;
            left.triangles = bottomLeft.Value.GetTriangleData()!;
            // Uploads to the GPU and drops the CPU-side copy.
            left.UploadMeshData(true);
            Mesh right;
            if (bottomLeft == topRight)
            {
                right = left;
            }
            else
            {
                right = new Mesh();
                right.vertices = topRight.Value.GetUnityVertexData()!;
                right.triangles = topRight.Value.GetTriangleData()!;
                right.UploadMeshData(true);
            }

            // The header height ranges and fractional row positions let the extractor place the
            // Mercator tile within the geographic rows.
            var altitudesResult = await AltitudeMeshExtractor.GeoToMercatorMesh(left, right, minH, maxH, minHT, maxHT,
                topLeft.YPos,bottomRight.YPos,
                token);
            UnityEngine.Object.DestroyImmediate(right);
            UnityEngine.Object.DestroyImmediate(left);
            if (altitudesResult == null) return null;
            // A height of 12.7 with an offset of 3.0 gives 15.7, which is stored as 15.
            return Array.ConvertAll(altitudesResult, f => (short)(f + (float)mslOffset));
        }
        finally
        {
            // Counts every exit, including early returns, cancellation and exceptions, which lets
            // the next waiting ticket proceed.
            _mutexIndex += 1;
        }
    }

    private static async UniTask<QuantizedMesh?> DownloadMesh(MercatorUrlTemplateFormatter formatter, GeoTilePosition position, CancellationToken token)
    {
        var url = formatter.Format(position.X, position.Y, position.Z);
        if (string.IsNullOrEmpty(url)) return null;
        // A new client is used for each download and disposed when the method returns.
        using var client = new DnsHttpClient();
        var response = await client.GetAsync(url, token);
        // Failed responses return null; exceptions thrown by GetAsync reach the caller.
        if (response == null || !response.IsSuccessStatusCode || token.IsCancellationRequested) return null;
        var stream = await response.Content.ReadAsStreamAsync();
            
        // A gzip-encoded body is decompressed before it is parsed.
        if (response.Content.Headers.ContentEncoding.Contains("gzip"))
            stream = new GZipStream(stream, CompressionMode.Decompress);
        try
        {
            var mesh = await QuantizedMeshLoader.LoadMeshAsync(stream, token);
            if (mesh is not { } qMesh || token.IsCancellationRequested) return null;
            return qMesh;
        }
        catch (Exception e)
        {
            // Only errors from reading or parsing the mesh are logged and turned into null.
            Logger.ZLogError($"Error downloading terrain mesh: {e}");
            return null;
        }
    }
    
    private readonly record struct GeoTilePosition(int X, int Y, double YPos, short Z);
    
    
    private static GeoTilePosition LatLonToGeoTile(double latInDegrees, double lonInDegrees, short z)
    {
        // At z = 7, n is 128 and tileSize is 1.40625°. Latitude 10 gives y = 100 / 1.40625 =
        // 71.11, so Y is 71 and YPos keeps 71.11.
        var n = 1 << z;
        var tileSize = 180.0 / n;
        var x = (int)((lonInDegrees + 180.0) / tileSize);
        var y = (90 + latInDegrees) / tileSize;
        var yint = (int)y;
        return new GeoTilePosition(x, yint, y, z);
    }

    private static ILogger Logger => _loggerLazy.Value;
    
    [UnityEngine.RuntimeInitializeOnLoadMethod(UnityEngine.RuntimeInitializeLoadType.SubsystemRegistration)]
    private static void OnRuntimeInitializeOnLoadMethod()
    {
        // Runs at SubsystemRegistration, so a logger created in an earlier play session is fetched
        // again when statics survive without a domain reload.
        if (_loggerLazy.IsValueCreated) 
            _loggerLazy = new Lazy<ILogger>(ZLog.GetLogger<GeographicTerrainElevationTileProvider>);
    }
}

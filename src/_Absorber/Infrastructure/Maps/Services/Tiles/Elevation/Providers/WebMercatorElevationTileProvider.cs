/*
 * Downloads an elevation tile from an x/y/z tile URL and reads the body as raw 16-bit elevation
 * samples forming a square grid. The work runs on the thread pool, and the method returns to the
 * caller's synchronization context when it exits. TileResolution comes from the layer definition
 * (32 if unset), but the length of the returned array depends only on the size of the reply. A 401
 * or 403 raises StateChanged with NotAuthorized; other failures return null.
 */
using System;
using System.Net;
using System.Threading;
using Cysharp.Threading.Tasks;
using Microsoft.Extensions.Logging;
using ILogger = Microsoft.Extensions.Logging.ILogger;
using UnityEngine;
using ZLogger;
using _Absorber.Infrastructure.Maps.Services.Tiles.Elevation.Abstract;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.Services.Abstract;
using _Absorber.Core.Services.Definition;
using _Absorber.Core.Utility.UriTemplate;
using HttpClient = _Absorber.Core.HttpClient.DnsClient.DnsHttpClient;

namespace _Absorber.Infrastructure.Maps.Services.Tiles.Elevation.Providers
{
    [AbsLog]
    public class WebMercatorElevationTileProvider : ElevationTileProviderBase
    {
        static Lazy<ILogger> _loggerLazy = new(() => ZLog.GetLogger<WebMercatorElevationTileProvider>());
        static ILogger Logger => _loggerLazy.Value;

        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        static void OnRuntimeInitializeOnLoadMethod()
        {
            // Replaces a logger created in an earlier play run so that the next use builds a fresh
            // one.
            if (_loggerLazy.IsValueCreated)
            {
                _loggerLazy = new(() => ZLog.GetLogger<WebMercatorElevationTileProvider>());
            }
        }

        private readonly MercatorUrlTemplateFormatter _formatter;

        public override int TileResolution { get; }

        public override event Action<ServiceState> StateChanged;

        public WebMercatorElevationTileProvider(ElevationLayerDefinition definition) : base(definition)
        {
            _formatter = new MercatorUrlTemplateFormatter(definition.UriTemplate, definition.ApiKey);
            var requestType = _formatter.FormatExample();
            Logger.ZLogInformation($"{definition.ServiceName}'s service requesting with {requestType}");
            TileResolution = definition.Resolution ?? 32;
        }

        protected override async UniTask<short[]> GetTileDataInternal(int x, int y, int z, double mslOffset, CancellationToken cancellationToken = default)
        {
            // Disposing this at method exit, on every return path, switches back to the context
            // that was current here, so the caller resumes where it awaited.
            await using var returnContext = UniTask.ReturnToCurrentSynchronizationContext();

            // The request and the byte-to-short copy run off the calling thread.
            await UniTask.SwitchToThreadPool();
                // Any exception inside, including cancellation, yields null instead of reaching
                // the caller.
                try
                {
                    var bounds = _formatter.Format(x, y, z);

                    using var client = new HttpClient();
                        var responseMsg = await client.GetAsync(bounds, cancellationToken);
                        if (responseMsg == null)
                        {
                            return null;
                        }
                        if (responseMsg.StatusCode is HttpStatusCode.Forbidden or HttpStatusCode.Unauthorized)
                        {
                            StateChanged?.Invoke(ServiceState.NotAuthorized);
                            return null;
                        }
                        if (!responseMsg.IsSuccessStatusCode)
                        {
                            return null;
                        }

                        var rawData = await responseMsg.Content.ReadAsByteArrayAsync();
                        if (rawData == null || rawData.Length == 0)
                        {
                            return null;
                        }

                        // The body is read as 2-byte samples forming a square whose side is the
                        // floor of the square root of the sample count. Example: 2048 bytes give
                        // 1024 samples and a 32×32 grid; 2050 bytes give 1025 samples, still
                        // 32×32, and the last two bytes are ignored.
                        var dimension = (int)Math.Sqrt(rawData.Length / 2);
                        var arrayLength = dimension * dimension;
                        var data = new short[arrayLength];
                        // BlockCopy copies bytes in memory order, so each byte pair is read in the
                        // platform's byte order.
                        Buffer.BlockCopy(rawData, 0, data, 0, arrayLength * 2);
                        // A zero offset needs no pass over the samples.
                        if (mslOffset == 0)
                        {
                            return data;
                        }

                        // The offset is truncated to a whole number before it is added, so an
                        // offset of 2.9 adds 2 to every sample.
                        for (int i = 0; i < data.Length; i++)
                        {
                            data[i] += (short)mslOffset;
                        }
                        return data;
                }
                catch
                {
                    return null;
                }
        }
    }
}

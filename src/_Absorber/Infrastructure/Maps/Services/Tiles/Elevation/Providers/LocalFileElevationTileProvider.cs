/*
 * Loads an elevation tile from a local file whose path is built from the x, y, z tile coordinates,
 * reads its bytes as 16-bit heights and adds the MSL offset to each. A missing file yields null,
 * so the tile is treated as absent.
 */
using System;
using System.IO;
using System.Threading;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.Services.Abstract;
using _Absorber.Core.Services.Definition;
using _Absorber.Core.Utility.UriTemplate;
using _Absorber.Infrastructure.Maps.Services.Tiles.Elevation.Abstract;
using Cysharp.Threading.Tasks;
using Microsoft.Extensions.Logging;
using ZLogger;

namespace _Absorber.Infrastructure.Maps.Services.Tiles.Elevation.Providers
{
    [AbsLog]
    public partial class LocalFileElevationTileProvider : ElevationTileProviderBase
    {
        /// <summary>
        /// Used only when the definition gives no Resolution.
        /// </summary>
        private const int LocalBinResolution = 256; // 바이너리 하나당 정해진 해상도
        public override int TileResolution { get; }
        private readonly MercatorUrlTemplateFormatter _formatter;
        public override event Action<ServiceState> StateChanged;

        public LocalFileElevationTileProvider(ElevationLayerDefinition definition) : base(definition)
        {
            _formatter =
                new MercatorUrlTemplateFormatter(definition.UriTemplate, definition.ApiKey);

            var sampleUrl = _formatter.FormatExample();
            Logger.ZLogInformation($"{definition.ServiceName}'s service requesting with {sampleUrl}");
            TileResolution = definition.Resolution ?? LocalBinResolution;
        }

        protected override async UniTask<short[]> GetTileDataInternal(int x, int y, int z, double mslOffset,
            CancellationToken cancellationToken = default)
        {
            var path = _formatter.Format(x, y, z);
            if (!File.Exists(path))
            {
                return null;
            }

            var bytes = await File.ReadAllBytesAsync(path, cancellationToken);
            if (bytes is null)
            {
                return null;
            }

            // The side comes from the file size, not TileResolution: 131072 bytes give 65536
            // values and a side of 256. Any bytes beyond the largest square are left out.
            var sideReal = (int)Math.Sqrt(bytes.Length / 2);
            var count = sideReal * sideReal;
            var result = new short[count];
            // BlockCopy reinterprets the raw bytes, so each height is read in the machine's byte
            // order.
            Buffer.BlockCopy(bytes, 0, result, 0, count * 2);
            for (var i = 0; i < result.Length; i++)
            {
                // The offset is truncated toward zero before adding, so 12.9 adds 12 to every
                // height.
                result[i] += (short)mslOffset;
            }

            return result;
        }
    }
}

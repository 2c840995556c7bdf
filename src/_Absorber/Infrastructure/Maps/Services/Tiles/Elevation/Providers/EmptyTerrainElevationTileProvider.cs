/*
 * Elevation provider that serves a flat placeholder tile: every request, whatever its x, y, z or
 * offset, gets the same shared array of zero heights, and results are never written to the cache.
 */
using System;
using System.Buffers;
using System.Threading;
using _Absorber.Core.Maps.Tiles.Elevation;
using _Absorber.Core.Services.Abstract;
using _Absorber.Core.Services.Definition;
using _Absorber.Infrastructure.Maps.ActiveMap;
using _Absorber.Infrastructure.Maps.Services.Tiles.Elevation.Abstract;
using Cysharp.Threading.Tasks;
using Microsoft.Geospatial;
using Unity.Mathematics;

namespace _Absorber.Infrastructure.Maps.Services.Tiles.Elevation.Providers
{
    public class EmptyTerrainElevationTileProvider : ElevationTileProviderBase
    {
        /// <summary>
        /// Sixteen shorts, zero by default, matching the 4×4 resolution below; every call returns
        /// this same instance.
        /// </summary>
        private static readonly short[] DefaultValues = new short[4 * 4];

        public EmptyTerrainElevationTileProvider(ElevationLayerDefinition definition) : base(definition)
        {
        }
        
        public override event Action<ServiceState> StateChanged;

        public override int TileResolution => 4;
        public override bool SaveToCache => false;

        /// <summary>
        /// Completes synchronously without reading any of its arguments.
        /// </summary>
        protected override UniTask<short[]> GetTileDataInternal(int x, int y, int z, double mslOffset, CancellationToken cancellationToken = default)
        {
            return UniTask.FromResult(DefaultValues);
        }
    }
}

/*
 * Service provider that returns a tile's elevation samples for x, y and z as an array of shorts.
 * It also exposes the tile resolution, a geoid-reference flag and a cache flag, and raises
 * StateChanged for the service state.
 */
using System.Threading;
using Cysharp.Threading.Tasks;

namespace _Absorber.Core.Maps.Tiles.Elevation
{
    public interface IElevationTileProvider : Services.Definition.IServiceProvider
    {
        event System.Action<Services.Abstract.ServiceState> StateChanged;

        int TileResolution { get; }
        bool IsGeoidReference { get; }
        bool SaveToCache { get; }

        UniTask<short[]> GetTileData(int x, int y, int z, CancellationToken cancellationToken = default);
    }
}

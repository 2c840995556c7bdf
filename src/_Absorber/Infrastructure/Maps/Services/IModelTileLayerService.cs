using System.Threading;
using _Absorber.Core.Network.Primatives;
using Cysharp.Threading.Tasks;

namespace _Absorber.Infrastructure.Maps.Services
{
    /// <summary>
    /// A service that streams 3D tileset entries (model tile layers and single-model layers),
    /// which TilesetServiceLoader registers with the tileset pin manager.
    /// </summary>
    public interface IModelTileLayerService
    {
        /// <summary>
        /// Streams the service's tileset entries; null when the service is not ready.
        /// </summary>
        IUniTaskAsyncEnumerable<NetworkedTilesetData?> GetModelTileCacheAsync(CancellationToken externalToken);
    }
}

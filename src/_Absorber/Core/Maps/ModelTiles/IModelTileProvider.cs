/*
 * Service provider that streams tileset data asynchronously, with cancellation. Each item is
 * nullable, so consumers have to handle null items; StateChanged reports the service state.
 */
using Cysharp.Threading.Tasks;
using Cysharp.Threading.Tasks.Linq;
using _Absorber.Core.Network.Primatives;
using System.Threading;

namespace _Absorber.Core.Maps.ModelTiles
{
    public interface IModelTileProvider : Services.Definition.IServiceProvider
    {
        event System.Action<Services.Abstract.ServiceState> StateChanged;

        IUniTaskAsyncEnumerable<NetworkedTilesetData?> GetModelTileCacheAsync(CancellationToken token);
    }
}

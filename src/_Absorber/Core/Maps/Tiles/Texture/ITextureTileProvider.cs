/*
 * Service provider that returns the imagery for tile x, y, z either as raw bytes or as a
 * Texture2D, asynchronously and with cancellation, and raises StateChanged for the service state.
 */
using System.Threading;
using Cysharp.Threading.Tasks;
using UnityEngine;

namespace _Absorber.Core.Maps.Tiles.Texture
{
    public interface ITextureTileProvider : Services.Definition.IServiceProvider
    {
        event System.Action<Services.Abstract.ServiceState> StateChanged;

        UniTask<byte[]> GetTileData(int x, int y, int z, CancellationToken cancellationToken);
        UniTask<Texture2D> GetTileDataAsTexture(int x, int y, int z, CancellationToken cancellationToken);
    }
}

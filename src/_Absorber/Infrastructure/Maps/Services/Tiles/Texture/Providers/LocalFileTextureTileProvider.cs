/*
 * Serves tile bytes read from a local file at a path checked with File.Exists, returning null when
 * no file is found. GetTileDataAsTexture always completes with null, and StateChanged is never
 * raised.
 */
using System;
using System.Threading;
using _Absorber.Core.Maps.Tiles.Texture;
using Cysharp.Threading.Tasks;
using UnityEngine;

namespace _Absorber.Infrastructure.Maps.Services.Tiles.Texture.Providers
{
    public class LocalFileTextureTileProvider : ITextureTileProvider, Core.Services.Definition.IServiceProvider
    {
        public event Action<Core.Services.Abstract.ServiceState> StateChanged;

        public async UniTask<byte[]> GetTileData(int x, int y, int z, CancellationToken cancellationToken)
        {
            var path = string.Empty;
            if (!System.IO.File.Exists(path))
            {
                return null;
            }

            // Reads the whole file, and the read can be cancelled through the token.
            byte[] data = await System.IO.File.ReadAllBytesAsync(path, cancellationToken);
            return data ?? null;
        }

        public UniTask<Texture2D> GetTileDataAsTexture(int x, int y, int z, CancellationToken cancellationToken)
        {
            return UniTask.FromResult<Texture2D>(null);
        }
    }
}

// Own code (missing from the first commit, written from AbsorberOnlineMapsController's calls): an Online
// Maps map type that stands for one of the app's texture tile services; the map's tiles of such a type
// are loaded from the service.
using System.Threading;
using _Absorber.Infrastructure.Maps.Services;
using Cysharp.Threading.Tasks;

namespace _Absorber.Infrastructure.Maps.OnlineMaps.Extern
{
    public class OnlineMapsServiceMapType : OnlineMapsProvider.MapType
    {
        static OnlineMapsServiceMapType() => OnlineMapsTileManager.OnStartDownloadTile += tile =>
        {
            if (tile.mapType is OnlineMapsServiceMapType serviceType) serviceType.LoadTile(tile).Forget();
        };

        public OnlineMapsServiceMapType(string id, TextureTileService service) : base(id)
        {
            Service = service;
        }

        public TextureTileService Service { get; }

        async UniTaskVoid LoadTile(OnlineMapsTile tile)
        {
            tile.texture = await Service.GetTextureTileAsTexture(tile.x, tile.y, tile.zoom, CancellationToken.None);
            tile.status = tile.texture != null ? OnlineMapsTileStatus.loaded : OnlineMapsTileStatus.error;
        }
    }
}

// Own code (missing from the first commit, written from AbsorberOnlineMapsController's calls): an Online
// Maps elevation manager that takes its tiles from one of the app's elevation tile services; tile
// requests wait while PauseTileUpdates is set.
using System.Collections.Generic;
using System.Threading;
using _Absorber.Infrastructure.Maps.Services;
using Cysharp.Threading.Tasks;

namespace _Absorber.Infrastructure.Maps.OnlineMaps.Extern
{
    /// <summary>
    /// Tiles come only from the service passed to SetElevationTileService, and one token source
    /// cancels every download this manager starts.
    /// </summary>
    public class OnlineMapsProviderElevationManager : OnlineMapsTiledElevationManager<OnlineMapsProviderElevationManager>
    {
        /// <summary>
        /// Tile edge length used when no service is set or the service's Resolution is not
        /// positive.
        /// </summary>
        const int DefaultTileSize = 256;

        readonly List<Tile>          _pending = new List<Tile>();
        readonly CancellationTokenSource _cts = new CancellationTokenSource();
        ElevationTileService         _service;
        bool                         _pauseTileUpdates;

        public bool PauseTileUpdates
        {
            get => _pauseTileUpdates;
            set
            {
                _pauseTileUpdates = value;
                if (value)
                    return;
                // Only clearing the pause flushes the queue. The waiting tiles are copied and the
                // list emptied before each one is started, so each tile starts once and _pending
                // ends empty.
                var waiting = _pending.ToArray();
                _pending.Clear();
                foreach (var tile in waiting)
                    StartDownloadElevationTile(tile);
            }
        }

        protected override int    tileWidth   => _service != null && _service.Resolution > 0 ? _service.Resolution : DefaultTileSize;
        protected override int    tileHeight  => tileWidth;
        /// <summary>
        /// The service name keeps cached tiles of different services apart; with no service, the
        /// prefix uses "none".
        /// </summary>
        protected override string cachePrefix => "provider_" + (_service?.Definition?.ServiceName ?? "none") + "_";

        /// <summary>
        /// Matches by reference, so an equal but distinct service object does not count, and null
        /// never matches.
        /// </summary>
        public bool ContainsTileService(ElevationTileService service) => service != null && ReferenceEquals(_service, service);

        public void SetElevationTileService(ElevationTileService service) => _service = service;

        protected override void StartDownloadElevationTile(Tile tile)
        {
            // A tile requested while no service is set is dropped, not queued, so lifting a pause
            // later will not fetch it.
            if (_service == null)
                return;
            if (PauseTileUpdates)
            {
                _pending.Add(tile);
                return;
            }
            DownloadTile(tile, _cts.Token).Forget();
        }

        async UniTaskVoid DownloadTile(Tile tile, CancellationToken token)
        {
            var data = await _service.GetElevationTileData(tile.x, tile.y, tile.zoom, token);
            if (token.IsCancellationRequested || data == null)
                return;
            SetElevationData(tile, data);
            SetElevationToCache(tile, data, token);
        }

        /// <summary>
        /// Downloads still in flight see the cancelled token once their await returns, and they
        /// store nothing.
        /// </summary>
        void OnDestroy() => _cts.Cancel();
    }
}

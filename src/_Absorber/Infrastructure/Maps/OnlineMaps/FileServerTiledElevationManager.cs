using System;
using System.Threading;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.Managers.HttpClient;
using _Absorber.Core.Maps.TextureTiles;
using _Absorber.Settings.Raw;
using Cysharp.Threading.Tasks;
using Microsoft.Extensions.Logging;
using ILogger = Microsoft.Extensions.Logging.ILogger;
using Microsoft.Geospatial;
using UnityEngine;

namespace _Absorber.Infrastructure.Maps.OnlineMaps
{
    [AbsLog("")]
    public class FileServerTiledElevationManager : OnlineMapsTiledElevationManager<FileServerTiledElevationManager>
    {
        private string _tileUrl;
        
        private const int BreakZoom = 5;

        private CancellationTokenSource _cts = new CancellationTokenSource();

        protected override void Start()
        {
            base.Start();
            _tileUrl = DataPath.FileServerPath + "/BaseMap/ElevationTiles";
            // Cancels the source made by the field initializer and links the new one to
            // destruction, so pending downloads end with the component.
            _cts.Cancel();
            _cts = CancellationTokenSource.CreateLinkedTokenSource(destroyCancellationToken);
        }

        public override void CancelCurrentElevationRequest()
        {
            // Each cancel swaps in a fresh linked source, so later downloads aren't born
            // cancelled.
            _cts.Cancel();
            _cts = CancellationTokenSource.CreateLinkedTokenSource(destroyCancellationToken);
        }

        protected override int tileWidth => 64;
        protected override int tileHeight => 64;

        protected override string cachePrefix => "builtin_elevation_";

        protected override void StartDownloadElevationTile(Tile tile)
        {
            DownloadTileAsync(tile, _cts.Token).Forget();
        }

        private async UniTaskVoid DownloadTileAsync(Tile tile, CancellationToken token)
        {
            try
            {
                var tileId = new TilePosition(
                    new TileLevelOfDetail((short)tile.zoom),
                    tile.x,
                    tile.y);

                var data = await DownloadTileData(tileId, token);

                SetElevationData(tile, data);
                Logger.Trace(this, $"Downloaded elevation tile {tileId}");
            }
            catch (Exception e)
            {
                // Any failure, cancellation included, is only traced, and the tile gets no
                // elevation data.
                Logger.Trace(this, $"{e}");
            }
        }

        /// <summary>
        /// Queries the server for a multi point coordinate grid. the grid is aligned
        /// at the corners of the tile. If the server has no information the information
        /// is taken from the parent tile
        /// </summary>
        /// <param name="position"></param>
        /// <param name="token"></param>
        /// <returns></returns>
        private async UniTask<short[]> DownloadTileData(TilePosition position, CancellationToken token)
        {
            var tileId = position.ToTileId();
            var pos = tileId.ToTilePosition();
            var x = pos.X.ToString();
            var y = pos.Y.ToString();
            var zoom = pos.LevelOfDetail.Value.ToString();
            var path = $"{_tileUrl}/{zoom}/{x}/{y}.bin";
            var bmp = await AbsHttpClient.GetClient().GetAsBytes(path,token);
            // Always 64x64 values.
            var elevations = new short[tileHeight*tileHeight];
            if (bmp==null)
            {
                //go log down the tree to find information
                var parentTilePosition = tileId.GetParent().ToTilePosition();
                // Which quarter of the parent this tile covers, used to cut that quarter out of
                // the parent's grid.
                var quadrant = tileId.GetQuadrant(); 
                var parentData = await GetParentElevationTile(parentTilePosition, quadrant, token);

                if (parentData==null)
                {
                    return null;
                }
                elevations = parentData;
            }
            else
            {
                // The server sends a square grid of 16-bit values. Example: 131072 bytes gives a
                // 256x256 rank.
                var returnedRankSize = (int)(Math.Sqrt((bmp.Length/2)));
                var returnedLength = returnedRankSize * returnedRankSize;
                //download internally reported information
                //pull the elevation information over, server will always return a result
                var shortData = new short[returnedLength];
                Buffer.BlockCopy(bmp, 0, shortData, 0, returnedLength*2);

                for (var i = 0; i < tileWidth; i++)
                {
                    for (var j = 0; j < tileHeight; j++)
                    {
                        //reduces data set to smaller array
                        elevations[i + j * tileWidth] = shortData[(i*4) + (j*4*returnedRankSize)];
                    }
                }
            }

            //get and store the download
            var cancelTokenTimeout = CancellationTokenSource
                .CreateLinkedTokenSource(token);

            var tile = new Tile
            {
                x = pos.X,
                y = pos.Y,
                zoom = pos.LevelOfDetail.Value,
                width = tileWidth,
                height = tileHeight,
                TokenSource = cancelTokenTimeout
            };
            
            // Parent-derived data is cached under this tile's own id as well, so the next request
            // skips the server.
            SetElevationToCache(tile, elevations, cancelTokenTimeout.Token);
            return elevations;
        }

        /// <summary>
        /// Attempts to retrieve the parent tile if found, the appropriate
        /// quadrant is 
        /// </summary>
        /// <param name="parentTileId">Parent Tile Id</param>
        /// <param name="childQuadrant">Quadrant pointing to loaded child</param>
        /// <returns></returns>
        private async UniTask<short[]> GetParentElevationTile(TilePosition parentTileId, TileQuadrant childQuadrant,
            CancellationToken token)
        {
            var zoom = parentTileId.LevelOfDetail.Value;
            var x = parentTileId.X;
            var y = parentTileId.Y;
            // Parents below BreakZoom return null, which ends the upward search.
            if (zoom < BreakZoom) //limit how deep we go into the tree to find information -> we don't want every manager downloading world maps for a tile download
            {
                return null;
            }

            var cancelTokenTimeout = CancellationTokenSource
                .CreateLinkedTokenSource(token);

            var tile = new Tile
            {
                x = x,
                y = y,
                zoom = zoom,
                width = tileWidth,
                height = tileHeight,
                TokenSource = cancelTokenTimeout
            };
            
            short[] elevations = null;

            if (await TryLoadFromCacheAsync(tile, token))
            {
                //force the loaded value into the cache
                //count on callee to handle partial tile updates

                //split up the tile data, isolate the quadrant we are interested in
                //basically create a large tile (does not take advantage of 64px chunking
                //as they will be coming from disc cache at this level)
                elevations = SplitByQuad(childQuadrant, tile.elevations);
            }
            else
            {
                // Recursion through DownloadTileData keeps climbing parents until data is found or
                // BreakZoom is reached.
                var childData = await DownloadTileData(parentTileId, token);
                
                if (childData != null)
                {
                    elevations = SplitByQuad(childQuadrant, childData);
                }
            }

            return elevations;
        }

        /// <summary>
        /// takes a quadrant and splits the array into into a new array quarter of
        /// the original size at that location. the resulting array is interpolated/extrapolated
        /// by nearest neighbors
        /// </summary>
        /// <param name="quad">Quadrant direction to split to</param>
        /// <param name="parentData">Parent Data to pull values from" to</param>
        /// <returns></returns>
        private short[] SplitByQuad(TileQuadrant quad, short[] parentData)
        {
            var xOffset = 0;
            var yOffset = 0;
            /*
             * | ------------
             * |  1  |  2 |
             * | -----|-----
             * |  3  |  4|
             * |---- ------
             */
            switch(quad)
            {
                case TileQuadrant.NorthEast:
                    // Offsets are half a tile, and each child pixel maps to half a parent pixel.
                    // Example: NorthEast child pixel 10 reads parent column 32+5.
                    xOffset += this.tileWidth / 2;
                    break;
                case TileQuadrant.SouthWest:
                    yOffset += this.tileHeight / 2;
                    break;
                case TileQuadrant.SouthEast:
                    xOffset += tileWidth/2;
                    yOffset += tileWidth/2;
                    break;
                case TileQuadrant.NorthWest:
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(quad),quad,null);
            }

            var splitArray = new short[tileWidth * tileHeight];
            for (var xx = 0; xx < tileWidth; xx++)
            {
                for (var yy = 0; yy < tileHeight; yy++)
                {
                    // Odd child pixels average neighbours, so the enlarged quarter blends smoothly
                    // instead of showing blocky steps.
                    splitArray[xx + yy * tileWidth] = BoxSample(xx, yy, xOffset + (xx / 2), yOffset + (yy / 2),ref parentData,tileHeight);
                }
            }
            return splitArray;
        }

        /// <summary>
        /// Interpolates the value of a Partial Quadrant
        /// </summary>
        /// <param name="xPixel">x value in pixel form of the tile being interpolated</param>
        /// <param name="yPixel">y value in pixel form of the tile being interpolated</param>
        /// <param name="x">x tile being interpolated</param>
        /// <param name="y">y tile being interpolated</param>
        /// <param name="data">value data to interpolate</param>
        /// <param name="rankSize">length of array is rankSize*rankSize</param>
        /// <returns></returns>
        private static short BoxSample(int xPixel, int yPixel, int x, int y, ref short[] data, int rankSize)
        {
            // Neighbour indices are clamped at the grid edge, reusing the edge sample instead of
            // reading past it.
            var modX = x + 1 >= rankSize ? x : x + 1;
            var modY = y + 1 >= rankSize ? y : y + 1;
            bool xOdd = xPixel%2==1;
            bool yOdd = yPixel%2==1;
            if (xOdd&&yOdd) return (short)((data[x + (y * rankSize)] + data[modX + (y * rankSize)] + data[x + (modY * rankSize)] + data[modX + (modY * rankSize)])/4);
            if (xOdd) return (short)(((data[x + (y * rankSize)] + data[modX + (y * rankSize)])/2));
            if (yOdd) return (short)(((data[x + (y * rankSize)] + data[x + (modY * rankSize)])/2));
            return (data[x + (y * rankSize)]);
        }
        
        /// <summary>
        /// Logger lazy loading
        /// </summary>
        private static ILogger Logger => _loggerLazy.Value;

        private static Lazy<ILogger> _loggerLazy =
            new Lazy<ILogger>(() => ZLog.GetLogger<FileServerTiledElevationManager>());

        [RuntimeInitializeOnLoadMethod(loadType: RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void OnRuntimeInitializeOnLoadMethod()
        {
            // Recreates the cached logger when the domain isn't reloaded between play sessions, so
            // a stale logger isn't reused.
            if (_loggerLazy.IsValueCreated) //only reset if they've been loaded
                _loggerLazy = new Lazy<ILogger>(() => ZLog.GetLogger<FileServerTiledElevationManager>());
        }
    }
}

/*
 * Builds a coarse altitude grid for each map tile covering a bounding box. The constructor lists
 * the covered tiles and widens the box to their union. It then derives the tile grid's row and
 * column counts and computes a geoid undulation offset at the box centre. SampleLLA adds that
 * offset to each incoming altitude and files the sample under the tile that contains it.
 * VoxelTiles then reduces each tile's samples to a bucketCount by bucketCount grid with one
 * altitude per cell, and asks BingAltProvider for cells that received no samples.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using Microsoft.Geospatial;
using System.Threading.Tasks;
using System;
using _Absorber.Core;
using System.Linq;
using System.Threading;
using UnityEngine;

namespace Utils
{
    public class AltitudeTileCreater
    {
        /// <summary>
        /// Order matters: SampleLLA indexes this list as latIndex + lonIndex * _latCount, so the
        /// tiles of one longitude column are taken to be consecutive, from north to south.
        /// </summary>
        private List<TileId> _activeTiles = new List<TileId>();
        private TileLevelOfDetail _lod;
        private GeoBoundingBox _boundingBox;
        /// <summary>
        /// Holds one sample list per active tile. A key outside the active set throws on lookup,
        /// and SampleLLA catches that.
        /// </summary>
        private ConcurrentDictionary<TileId, List<LatLonAlt>> _tileVoxes = new();
        private double _latTileDelta;
        private double _lonTileDelta;
        private int _latCount;
        private int _lonCount;

        /// <summary>
        /// Geoid undulation at the box centre, added to every sampled altitude.
        /// </summary>
        private float offset;
        private int _bucketCount = 4;

        private static readonly string KEY =
            "YOUR_BING_MAPS_KEY";

        public AltitudeTileCreater(TileLevelOfDetail lod, GeoBoundingBox boundingBox, int bucketCount = 4)
        {
            _lod = lod;
            _boundingBox = boundingBox;

            // Tile edges need not match the requested box, so the box is rebuilt below from the
            // union of the tiles; the per-tile deltas depend on that.
            _activeTiles.AddRange(TileOperations.GetCoveredTileIds(_boundingBox, _lod));

            var boundBuilder = new GeoBoundingBoxBuilder();
            _activeTiles.ForEach(x =>
            {
                _tileVoxes[x] = new List<LatLonAlt>();
                boundBuilder.Grow(TileOperations.CalculateGeoBoundingBox(x));
            });

            _boundingBox = boundBuilder.ToGeoBoundingBox();

            var center = _boundingBox.Center;
            offset = (float)
                _Absorber.Core.GeoidHeightsDotNet.GeoidHeights.Undulation(center.LatitudeInDegrees,
                    center.LongitudeInDegrees);

            Debug.Log($"Built {_activeTiles.Count} elevation tiles");

            _bucketCount = bucketCount;

            // Counts rows by stepping south from the first tile until the step lands on a tile
            // outside the set. For example, 12 tiles where the third step leaves the set give
            // _latCount 3, and below that _lonCount 4.
            var tempTile = _activeTiles[0];
            var iter = 0;
            while (iter < _activeTiles.Count)
            {
                iter++;
                tempTile = tempTile.GetSouth();
                if (!_activeTiles.Where(x => x.ToKey() == tempTile.ToKey()).Any())
                {
                    _latCount = iter;
                    break;
                }
            }

            _lonCount = _activeTiles.Count / _latCount;

            // Each tile's span in degrees within the widened box, used to turn a point into row
            // and column indexes.
            _latTileDelta = (_boundingBox.TopRight.LatitudeInDegrees - _boundingBox.BottomLeft.LatitudeInDegrees) /
                            _latCount;
            _lonTileDelta = (_boundingBox.TopRight.LongitudeInDegrees - _boundingBox.BottomLeft.LongitudeInDegrees) /
                            _lonCount;
        }


        public void SampleLLA(LatLonAlt lla)
        {
            // Every altitude is shifted by the same amount, taken at the box centre rather than at
            // the sample's own position.
            lla = new LatLonAlt(lla.LatLon, lla.AltitudeInMeters + offset);
            try
            {
                //Determine index of tile
                var latIndex = (int)((_boundingBox.TopRight.LatitudeInDegrees - lla.LatitudeInDegrees) /
                                     _latTileDelta);
                // Rows count down from the north edge and columns count right from the west edge.
                // For example, a point 2.5 tile heights below the top gives latIndex 2.
                var lonIndex = (int)((lla.LongitudeInDegrees - _boundingBox.BottomLeft.LongitudeInDegrees) /
                                     _lonTileDelta);

                //Check tile, move neighbor til we are in bounds
                var tile = _activeTiles[latIndex + lonIndex * _latCount];
                // Index rounding near tile edges can pick a neighbour of the right tile, so the
                // four neighbours are tried in west, north, east, south order. A point found in
                // none of them is dropped with a warning.
                if (!TileOperations.CalculateGeoBoundingBox(tile).Intersects(lla.LatLon))
                {
                    if (TileOperations.CalculateGeoBoundingBox(tile.GetWest()).Intersects(lla.LatLon))
                        tile = tile.GetWest();
                    else if (TileOperations.CalculateGeoBoundingBox(tile.GetNorth()).Intersects(lla.LatLon))
                        tile = tile.GetNorth();
                    else if (TileOperations.CalculateGeoBoundingBox(tile.GetEast()).Intersects(lla.LatLon))
                        tile = tile.GetEast();
                    else if (TileOperations.CalculateGeoBoundingBox(tile.GetSouth()).Intersects(lla.LatLon))
                        tile = tile.GetSouth();
                    else
                    {
                        Debug.LogWarning("Bad Sample!");
                        return;
                    }
                }

                // A neighbour outside the active tiles is missing from _tileVoxes and throws here.
                // That case, and out-of-range indexes for points beyond the box, land in the catch
                // and the sample is dropped.
                _tileVoxes[tile].Add(lla);
            }
            catch (Exception e)
            {
                Debug.LogError(e);
            }
        }

        /// <summary>
        /// Processes tiles one at a time with a 100 ms pause between them, and the pause ignores
        /// the token. Tiles that are cancelled or have no samples still add a default entry with a
        /// null key and a null array.
        /// </summary>
        public async Task<IEnumerable<ExternalAltTile>> VoxelTiles(CancellationToken token = default)
        {
            List<ExternalAltTile> altCollection = new();

            foreach (var tile in _activeTiles)
            {
                var result = await VoxelTile(tile, token);
                altCollection.Add(result);
                await Task.Delay(100);
            }

            return altCollection;
        }

        private async Task<ExternalAltTile> VoxelTile(TileId tile, CancellationToken token)
        {
            if (token.IsCancellationRequested)
            {
                return default;
            }

            var tileContents = _tileVoxes[tile];
            List<int> missingList = new List<int>();
            // A tile with no samples returns default without asking the provider.
            if (tileContents.Count == 0)
            {
                return default;
            }

            // Buckets are row-major, with index lonIndex + latIndex * _bucketCount and rows
            // counted from the north edge. With 4 buckets, a sample in row 1, column 2 goes to
            // bucket 6.
            var buckets = new List<double>[_bucketCount * _bucketCount];
            for (int i = 0; i < _bucketCount * _bucketCount; i++)
            {
                buckets[i] = new List<double>();
            }

            var box = TileOperations.CalculateGeoBoundingBox(tile);
            double latDelta = (box.TopRight.LatitudeInDegrees - box.BottomLeft.LatitudeInDegrees) / _bucketCount;
            double lonDelta = (box.TopRight.LongitudeInDegrees - box.BottomLeft.LongitudeInDegrees) / _bucketCount;

            foreach (var sample in tileContents)
            {
                try
                {
                    // Cancellation part way through a tile discards the partial work and returns
                    // default.
                    if (token.IsCancellationRequested)
                    {
                        return default;
                    }

                    var latIndex = (int)((box.TopRight.LatitudeInDegrees - sample.LatitudeInDegrees) / latDelta);
                    var lonIndex = (int)((sample.LongitudeInDegrees - box.BottomLeft.LongitudeInDegrees) / lonDelta);

                    buckets[lonIndex + latIndex * _bucketCount].Add(sample.AltitudeInMeters);
                }
                catch (Exception e)
                {
                    // Samples whose indexes fall outside the bucket array end up here and are
                    // skipped.
                    Debug.LogWarning("Bad Sample!");
                }
            }
            var externalTile = new ExternalAltTile()
            {
                bucketCount = _bucketCount,
                tileKey = tile.ToKey()
            };
            // Calculate the median alt for each bucket
            var medianAlt = new float[buckets.Length];
            for (int i = 0; i < buckets.Length; i++)
            {
                // Empty buckets get NaN, and their indexes are recorded in ascending order;
                // BingAltProvider and the fill loop below both rely on that order.
                if (buckets[i].Count == 0)
                {
                    medianAlt[i] = float.NaN;
                    missingList.Add(i);
                }
                else
                {
                    medianAlt[i] = (float)Median(buckets[i]);
                }
            }

            // Missing buckets are filled from the provider in missingList order. If the provider
            // yields null, for instance when its wait was cancelled before the request finished,
            // they stay NaN.
            if (missingList.Count > 0)
            {
                var provider = new BingAltProvider(tile, missingList, _bucketCount);
                var missingAlts = await provider.GetMissingAlts(token);
                if (missingAlts != null)
                {
                    for (int i = 0; i < missingList.Count; i++)
                    {
                        medianAlt[missingList[i]] = missingAlts[i];
                    }
                }
            }

            externalTile.altArray = medianAlt;

            return externalTile;
        }

        /// <summary>
        /// Sorts the values and returns the one at index count / 4. For example, 8 values give
        /// index 2, the third smallest. An empty source would throw, which VoxelTile avoids by
        /// checking Count first.
        /// </summary>
        private static double Median(IEnumerable<double> source)
        {
            var sortedList = from number in source
                orderby number
                select number;
            int count = sortedList.Count();
            int itemIndex = (count) / 4;
            return sortedList.ElementAt(itemIndex);
        }

        /// <summary>
        /// Built per tile from the missing bucket indexes. The constructor starts the request at
        /// once, and GetMissingAlts waits for it to finish.
        /// </summary>
        internal class BingAltProvider
        {
            private List<int> _missingIds;
            private int _bucketCount;
            private bool requestDone = false;

            private float[] _altArr;
            
            public BingAltProvider(TileId tile, List<int> missingIds, int bucketCount)
            {
                _missingIds = missingIds;
                _bucketCount = bucketCount;
                var box = TileOperations.CalculateGeoBoundingBox(tile);
                var latDelta = (box.TopRight.LatitudeInDegrees - box.BottomLeft.LatitudeInDegrees) / _bucketCount;
                var lonDelta = (box.TopRight.LongitudeInDegrees - box.BottomLeft.LongitudeInDegrees) / _bucketCount;

                var samples = new List<LatLon>();
                for (int i = 0; i < missingIds.Count; i++)
                {
                    // latId holds the column (index % _bucketCount) and lonId the row (index /
                    // _bucketCount), matching VoxelTile's layout. For example, with 4 buckets
                    // index 6 gives row 1, column 2, so the point is that bucket's north-west
                    // corner: one latDelta below the top and two lonDeltas east of the west edge.
                    var latId = missingIds[i] % _bucketCount;
                    var lonId = missingIds[i] / _bucketCount;

                    var latVal = box.TopRight.LatitudeInDegrees - (latDelta * lonId);
                    var lonVal = box.BottomLeft.LongitudeInDegrees + (lonDelta * latId);
                    samples.Add(new LatLon(latVal, lonVal));
                }
                
                SetupRequest(samples);
            }

            private void SetupRequest(List<LatLon> samples)
            {
                Debug.Log("Sending Web Request for Bing Alt Data");
                var builder = new StringBuilder();
                builder.Append("https://dev.virtualearth.net/REST/v1/Elevation/")
                    .Append("List?");
                builder.Append("key=").Append(KEY);
                // Asks for ellipsoid heights, the reference that adding the geoid undulation moves
                // SampleLLA's altitudes to.
                builder.Append("&hts=ellipsoid");

                // The blocking request runs on a worker thread. ContinueWith sets requestDone
                // whether the task succeeds or throws, so a failed request also ends the wait in
                // GetMissingAlts.
                Task.Run(() =>
                {
                    var request = (HttpWebRequest)WebRequest.Create(builder.ToString());
                    request.Method = "POST";

                    request.ContentType = "text/plain;charset=utf-8";

                    // The body is "points=" followed by lat,lon pairs joined by commas. Aggregate
                    // needs at least one sample, which holds because VoxelTile creates a provider
                    // only when missingList is non-empty.
                    var aggregateStr = "points=";
                    aggregateStr += samples.Select(s => string.Format("{0},{1}", s.LatitudeInDegrees, s.LongitudeInDegrees))
                        .Aggregate((x, y) => x + "," + y);


                    var utf8Encoding = new UTF8Encoding();
                    byte[] encodedBytes = utf8Encoding.GetBytes(aggregateStr);

                    // The content length is set before the request stream is opened and written.
                    request.ContentLength = encodedBytes.Length;

                    using (var requestStreamWriter = request.GetRequestStream())
                    {
                        requestStreamWriter.Write(encodedBytes, 0, encodedBytes.Length);
                    }

                    using (var webResponse = request.GetResponse())
                    {
                        using (var webStream = webResponse.GetResponseStream())
                        {
                            using (var responseReader = new StreamReader(webStream, Encoding.UTF8))
                            {
                                var response = responseReader.ReadToEnd();
                                var blank = new int[_missingIds.Count];
                                _altArr = blank.Select(x => (float) x).ToArray();
                            }
                        }
                    }
                }).ContinueWith(_ => requestDone = true);
            }

            

            public async Task<float[]> GetMissingAlts(CancellationToken token)
            {
                // Polls every 20 ms until the request completes or the token is cancelled. On
                // cancellation, _altArr may still be null.
                while (!requestDone && !token.IsCancellationRequested)
                {
                    await Task.Delay(20);
                }

                return _altArr;
            }
        }


        /// <summary>
        /// Per-tile result: altArray holds bucketCount * bucketCount values in VoxelTile's bucket
        /// layout, with NaN where nothing filled a cell.
        /// </summary>
        [Serializable]
        public struct ExternalAltTile
        {
            public int bucketCount;
            public string tileKey;
            public float[] altArray;
        }
    }
}

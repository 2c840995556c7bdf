using System.IO;
using System.Linq;
using _Absorber.Core.GeoidHeightsDotNet;
using Microsoft.Geospatial;
using Utils;
using UnityEngine;
using Xunit;

namespace Tests.Absorber
{
    // 008's Bing elevation tiles.
    [Collection(AbsorberEngineCollection.Name)]
    public class PluginTests : AbsorberEngineTest
    {
        [Fact]
        public void ElevationTilesTakeEachBucketsLowerQuartileAboveTheGeoidAndAskBingNothingWhenNoBucketIsEmpty()
        {
            // The EGM96 grid the build ships in StreamingAssets (the geoid is loaded once per process, so every test
            // gives it the same grid).
            File.Copy(Path.Combine(System.AppContext.BaseDirectory, "Absorber", "Data", "StreamingAssets", "egm96-15.pgm"),
                Path.Combine(Application.streamingAssetsPath, "egm96-15.pgm"));

            var lod = new TileLevelOfDetail(10);
            var tile = new TilePosition(lod, new LatLon(32.05, 34.85)).ToTileId();
            var box = TileOperations.CalculateGeoBoundingBox(tile);
            var inside = new GeoBoundingBox(
                new LatLon(box.MinLatitude + 0.3 * (box.MaxLatitude - box.MinLatitude), box.MinLongitude + 0.3 * (box.MaxLongitude - box.MinLongitude)),
                new LatLon(box.MinLatitude + 0.7 * (box.MaxLatitude - box.MinLatitude), box.MinLongitude + 0.7 * (box.MaxLongitude - box.MinLongitude)));
            var creator = new AltitudeTileCreater(lod, inside, bucketCount: 2);

            // Bucket i (row-major from the north-west) gets heights 100(i+1) + 0, 10, 20, 30.
            double latStep = (box.MaxLatitude - box.MinLatitude) / 2, lonStep = (box.MaxLongitude - box.MinLongitude) / 2;
            for (int row = 0; row < 2; row++)
            for (int col = 0; col < 2; col++)
            for (int k = 3; k >= 0; k--)
                creator.SampleLLA(new LatLonAlt(box.MaxLatitude - (row + 0.5) * latStep, box.MinLongitude + (col + 0.5) * lonStep,
                    100 * (row * 2 + col + 1) + 10 * k));

            var tiles = creator.VoxelTiles().GetAwaiter().GetResult().ToList();

            var only = Assert.Single(tiles);
            Assert.Equal(tile.ToKey(), only.tileKey);
            Assert.Equal(2, only.bucketCount);
            // The geoid is added to every sample; each bucket keeps its lower-quartile height, and no
            // bucket is left for the elevation service to fill.
            var geoid = (float)GeoidHeights.Undulation(box.Center.LatitudeInDegrees, box.Center.LongitudeInDegrees);
            Assert.Equal(new[] { 110f + geoid, 210f + geoid, 310f + geoid, 410f + geoid }.Select(a => System.Math.Round(a, 3)),
                only.altArray.Select(a => System.Math.Round(a, 3)));
        }
    }
}

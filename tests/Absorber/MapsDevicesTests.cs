using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using _Absorber.App.Components.Logger.MavUGUI;
using _Absorber.Core.HttpClient;
using _Absorber.Core.Managers.HttpClient;
using _Absorber.Infrastructure.Maps.OnlineMaps;
using _Absorber.Infrastructure.Maps.Region.Feature.Impl;
using _Absorber.Settings.Raw;
using Cysharp.Threading.Tasks;
using Microsoft.Geospatial;
using TMPro;
using UnityEngine;
using Xunit;

namespace Tests.Absorber
{
    // 001's map and device jobs, through the scene components that run them.
    [Collection(AbsorberEngineCollection.Name)]
    public class MapsDevicesTests : AbsorberEngineTest
    {
        private static void Inspector(object target, string field, object value) =>
            target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic)!.SetValue(target, value);

        /// <summary>
        /// A MAVLink 1 GLOBAL_POSITION_INT (#33) frame as a GPS receiver sends it: payload in wire
        /// order, X.25 checksum over header and payload plus the message's CRC_EXTRA (104).
        /// </summary>
        private static byte[] GlobalPositionFrame(byte seq, int lat, int lon, int altMm, ushort hdgCdeg)
        {
            var payload = new List<byte>();
            payload.AddRange(BitConverter.GetBytes(1000u)); // time_boot_ms
            payload.AddRange(BitConverter.GetBytes(lat));
            payload.AddRange(BitConverter.GetBytes(lon));
            payload.AddRange(BitConverter.GetBytes(altMm));
            payload.AddRange(BitConverter.GetBytes(altMm - 400000)); // relative_alt
            payload.AddRange(BitConverter.GetBytes((short)0));
            payload.AddRange(BitConverter.GetBytes((short)0));
            payload.AddRange(BitConverter.GetBytes((short)0));
            payload.AddRange(BitConverter.GetBytes(hdgCdeg));

            var frame = new List<byte> { 0xFE, (byte)payload.Count, seq, 1, 1, 33 };
            frame.AddRange(payload);
            ushort crc = 0xFFFF;
            foreach (var b in frame.Skip(1).Append((byte)104))
            {
                var tmp = (byte)(b ^ (byte)(crc & 0xFF));
                tmp ^= (byte)(tmp << 4);
                crc = (ushort)((crc >> 8) ^ (tmp << 8) ^ (tmp << 3) ^ (tmp >> 4));
            }
            frame.Add((byte)(crc & 0xFF));
            frame.Add((byte)(crc >> 8));
            return frame.ToArray();
        }

        private static void RunFrames(Func<bool> until, int maxMs = 3000)
        {
            var end = DateTime.UtcNow.AddMilliseconds(maxMs);
            while (!until() && DateTime.UtcNow < end)
            {
                Engine.Tick(0.02f);
                Thread.Sleep(5);
            }
        }

        [Fact]
        public void MavLinkGlobalPositionFramesBecomeLinesOfTheGpsLoggerAndACorruptFrameIsDropped()
        {
            var loggerObject = new GameObject("MavMessageLogger");
            loggerObject.SetActive(false);
            var textBox = loggerObject.AddComponent<TextMeshProUGUI>();
            textBox.text = "";
            var logger = loggerObject.AddComponent<MavMessageLoggerUGUI>();
            Inspector(logger, "_textBox", textBox);
            loggerObject.SetActive(true);
            Engine.Tick(0.02f);

            var first = GlobalPositionFrame(0, 473977420, 85455940, 500000, 9000);
            var corrupt = GlobalPositionFrame(1, 320000000, 348000000, 10000, 18000);
            corrupt[10] ^= 0xFF; // a latitude byte damaged on the wire: the checksum no longer matches
            var second = GlobalPositionFrame(2, 320500000, 348500000, 12000, 27000);
            var third = GlobalPositionFrame(3, 321000000, 349000000, 14000, 0);
            var fourth = GlobalPositionFrame(4, 321500000, 349500000, 16000, 0);

            // The logger parses only while more than 77 bytes are buffered: of these five 36-byte
            // frames it reads the first, skips the corrupt one and reads the second; the last two wait
            // for more data.
            logger.RecieveMavMessage(first.Concat(corrupt).Concat(second).Concat(third).Concat(fourth).ToArray());
            RunFrames(() => textBox.text.Split('\n', StringSplitOptions.RemoveEmptyEntries).Length >= 2);

            var lines = textBox.text.Split('\n', StringSplitOptions.RemoveEmptyEntries);
            Assert.Equal(2, lines.Length);

            // Newest first: "lat,lon | alt | heading", degrees from degE7, metres from mm, degrees from cdeg.
            static double[] Values(string line) => line.Split(new[] { ',', '|' })
                .Select(v => double.Parse(v.Trim(), CultureInfo.CurrentCulture)).ToArray();
            var newest = Values(lines[0]);
            var oldest = Values(lines[1]);
            Assert.Equal(new[] { 47.3977, 8.5456, 500, 90 }, oldest.Select(v => Math.Round(v, 4)).ToArray());
            Assert.Equal(new[] { 32.05, 34.85, 12, 270 }, newest.Select(v => Math.Round(v, 4)).ToArray());
        }
    
        /// <summary>
        /// The HTTP client the injector asset hands out (the repository has no factory class): plain
        /// GETs, null for a missing file.
        /// </summary>
        private sealed class LoopbackClientFactory : IAbsHttpClientFactory, IAbsHttpClient
        {
            private static readonly HttpClient Http = new();
            public readonly List<string> Requested = new();

            public IAbsHttpClient CreateClient() => this;

            public async UniTask<byte[]> GetAsBytes(string url, CancellationToken token = default)
            {
                lock (Requested) Requested.Add(new Uri(url).AbsolutePath);
                using var response = await Http.GetAsync(url, token);
                return response.IsSuccessStatusCode ? await response.Content.ReadAsByteArrayAsync(token) : null;
            }

            public UniTask<string> GetAsString(string url, CancellationToken token = default) => throw new NotSupportedException();
            public UniTask<Texture2D> GetAsTexture(string url, CancellationToken token = default) => throw new NotSupportedException();
        }

        [Fact]
        public void ElevationTilesFromTheFileServerGiveTheMapItsHeightsEveryFourthSample()
        {
            // Map zoom 13 asks for elevation tiles three levels up (zoom 10).
            var lat = 32.05;
            var lon = 34.85;
            var tile = new TilePosition(new TileLevelOfDetail(10), new LatLon(lat, lon));

            // The server's tile is a 256 x 256 grid of 16-bit heights; the manager keeps every fourth
            // sample of every fourth row, so only heights on those rows and columns can show up.
            var grid = new short[256 * 256];
            for (var r = 0; r < 256; r++)
            for (var c = 0; c < 256; c++)
                grid[c + r * 256] = (short)(r % 4 == 0 && c % 4 == 0 ? 1234 : -999);
            var bytes = new byte[grid.Length * 2];
            Buffer.BlockCopy(grid, 0, bytes, 0, bytes.Length);
            using var server = new LoopbackFileServer(new Dictionary<string, byte[]>
            {
                [$"/BaseMap/ElevationTiles/10/{tile.X}/{tile.Y}.bin"] = bytes
            });
            var fileServerPath = DataPath.FileServerPath;
            DataPath.FileServerPath = server.BaseUrl;
            try
            {

            var factory = new LoopbackClientFactory();
            var injector = ScriptableObject.CreateInstance<AbsHttpClientInjector>();
            Inspector(injector, "_defaultFactory", factory);
            Resources.Register(nameof(AbsHttpClientInjector), injector);

            var mapObject = new GameObject("OnlineAbsorberMap");
            mapObject.SetActive(false);
            var map = mapObject.AddComponent<OnlineMaps>();
            map.zoom = 13;
            map.SetPosition(lon, lat);
            mapObject.AddComponent<FileServerTiledElevationManager>();
            mapObject.SetActive(true);
            Engine.Tick(0.02f);

            // The view's tiles are asked for as the map shows it; the height is known once the tile is in.
            RunFrames(() => OnlineMapsElevationManagerBase.GetUnscaledElevation(lon, lat) != 0f);

            Assert.Equal(1234f, OnlineMapsElevationManagerBase.GetUnscaledElevation(lon, lat));
            Assert.Contains($"/BaseMap/ElevationTiles/10/{tile.X}/{tile.Y}.bin", factory.Requested);
            }
            finally
            {
                DataPath.FileServerPath = fileServerPath;
            }
        }

        /// <summary>
        /// 001's region loader: a GeoJSON file in the file server folder's Regions becomes a triangulated area whose
        /// random points lie inside. Nothing in the app loads a region file at run time (the region mapper asset's regions
        /// are set in the editor), so this is a rules test of the loader alone.
        /// </summary>
        [Fact]
        public void ARegionFileBecomesATriangulatedAreaWhoseRandomPointsLieInside()
        {
            Directory.CreateDirectory(Path.Combine(Root, "Regions"));
            File.WriteAllText(Path.Combine(Root, "Regions", "square.json"), "{\"type\":\"FeatureCollection\",\"features\":[{\"type\":\"Feature\"," +
                "\"properties\":{},\"geometry\":{\"type\":\"Polygon\",\"coordinates\":[[[34.0,32.0],[34.1,32.0],[34.1,32.1],[34.0,32.1],[34.0,32.0]]]}}]}");
            var fileServerPath = DataPath.FileServerPath;
            DataPath.FileServerPath = Root;
            try
            {
                var region = Await(MapRegion.LoadFromFile("square.json").AsUniTask());
                Assert.Contains(region.featurePoints, p => p.Latitude == 32.1 && p.Longitude == 34.1);
                Assert.Equal(0.01, region.polygonArea.PolygonArea(), 6);
                for (var i = 0; i < 50; i++)
                {
                    var point = region.polygonArea.GetRandomLocation();
                    Assert.InRange(point.Latitude, 32.0, 32.1);
                    Assert.InRange(point.Longitude, 34.0, 34.1);
                }
                Assert.Null(Await(MapRegion.LoadFromFile("missing.json").AsUniTask()));

                // Loaded into the region, another file's points replace its area with theirs (half the square).
                File.WriteAllText(Path.Combine(Root, "Regions", "half.json"), "{\"type\":\"FeatureCollection\",\"features\":[{\"type\":\"Feature\"," +
                    "\"properties\":{},\"geometry\":{\"type\":\"Polygon\",\"coordinates\":[[[34.0,32.0],[34.1,32.0],[34.1,32.1],[34.0,32.0]]]}}]}");
                var squarePoints = region.featurePoints;
                region.LoadPointsFromFile("half.json");
                RunFrames(() => region.featurePoints != squarePoints);
                Assert.Equal(4, region.featurePoints.Count);
                Assert.Equal(0.005, region.polygonArea.PolygonArea(), 6);
            }
            finally
            {
                DataPath.FileServerPath = fileServerPath;
            }
        }
    }
}

/*
 * Builds quantized-mesh terrain tiles and small GeoTIFFs byte by byte in memory, feeds them to
 * QuantizedMeshLoader and GeotiffUtils, and checks the decoded heights, vertices and triangles.
 * ZigZag and QuantizedMeshTile are shared by the mesh tests. Each loader UniTask is driven to
 * completion through the base class's Await, which ticks engine frames. The class belongs to the
 * engine collection, so its tests run one at a time on a fresh engine.
 */
using System.IO;
using System.Linq;
using System.Threading;
using _Absorber.Core.Maps.QMesh;
using _Absorber.Core.Utility.GeoTiff;
using BitMiracle.LibTiff.Classic;
using Cysharp.Threading.Tasks;
using UnityEngine;
using Xunit;

namespace Tests.Absorber
{
    // Terrain tiles as the elevation providers receive them: quantized-mesh bytes and GeoTIFFs.
    [Collection(AbsorberEngineCollection.Name)]
    public class CoreTerrainTests : AbsorberEngineTest
    {
        /// <summary>
        /// Maps a signed delta to an unsigned one so that small negatives stay small: 0 gives 0, -1
        /// gives 1 and 1 gives 2. The first u step of 32767 becomes 65534 and the step back of
        /// -32767 becomes 65533, both within 16 bits.
        /// </summary>
        private static ushort ZigZag(int delta) => (ushort)((delta << 1) ^ (delta >> 31));

        /// <summary>
        /// The tile holds a header, a vertex count, then u, v and height arrays as zig-zag deltas,
        /// then a triangle count and its indices in high-water-mark code.
        /// </summary>
        private static MemoryStream QuantizedMeshTile()
        {
            var stream = new MemoryStream();
            var w = new BinaryWriter(stream);
            w.Write(1.0); w.Write(2.0); w.Write(3.0);       // center
            w.Write(100f); w.Write(300f);                   // min / max height
            // Four doubles for the sphere (center, radius) and three for the horizon point make
            // seven, so the header ends at byte 88.
            for (int i = 0; i < 7; i++) w.Write((double)i); // bounding sphere, horizon occlusion point
            w.Write(3u);
            // The three vertices sit at the ends of the 0..32767 range. Vertex 0 is at the origin
            // corner, vertex 1 at full u with half height, and vertex 2 at full v and full height.
            int[] u = { 0, 32767, 0 }, v = { 0, 0, 32767 }, h = { 0, 16384, 32767 };
            foreach (var values in new[] { u, v, h })
            {
                int last = 0;
                foreach (var value in values) { w.Write(ZigZag(value - last)); last = value; }
            }
            w.Write(1u);
            // Each code is highest minus the index, and 0 means the next new index, so 0,0,0
            // decodes to the triangle 0,1,2.
            w.Write((ushort)0); w.Write((ushort)0); w.Write((ushort)0); // high-water-mark coded 0,1,2
            w.Flush();
            stream.Position = 0;
            return stream;
        }

        [Fact]
        public void QuantizedMeshTilesBecomeUnityVerticesAndTriangles()
        {
            var mesh = Await(QuantizedMeshLoader.LoadMeshAsync(QuantizedMeshTile(), CancellationToken.None));
            Assert.NotNull(mesh);

            Assert.Equal(100f, mesh.Value.Header.MinimumHeight);
            Assert.Equal(300f, mesh.Value.Header.MaximumHeight);
            var vertices = mesh.Value.GetUnityVertexData();
            // These checks show 0..32767 mapped onto -1..1, with u going to x, height to y and v
            // to z: vertex 1's height of 16384 lands near 0.
            Assert.Equal(new Vector3(-1, -1, -1), vertices[0]);
            Assert.Equal(1f, vertices[1].x, 4);
            Assert.Equal(0f, vertices[1].y, 3);
            Assert.Equal(1f, vertices[2].z, 4);
            // The triangle written as 0,1,2 comes back as 2,1,0, with its winding reversed.
            Assert.Equal(new[] { 2, 1, 0 }, mesh.Value.GetTriangleData());

            // A cut-off tile gives no mesh.
            var cut = new MemoryStream(QuantizedMeshTile().ToArray()[..100]);
            // The first 100 bytes hold the 88-byte header, the 4-byte count and only 8 of the 18
            // bytes of vertex deltas, so the loader must return null rather than a partial mesh.
            Assert.Null(Await(QuantizedMeshLoader.LoadMeshAsync(cut, CancellationToken.None)));
        }

        // Hands out at most 4 bytes a read, as a network or decompressing stream may.
        private sealed class TrickleStream : MemoryStream
        {
            public TrickleStream(byte[] data) : base(data) { }
            /// <summary>
            /// Both Read overloads are capped, so a loader must loop until it has every byte it
            /// asked for, whichever overload it uses.
            /// </summary>
            public override int Read(byte[] buffer, int offset, int count) => base.Read(buffer, offset, System.Math.Min(count, 4));
            public override int Read(System.Span<byte> buffer) => base.Read(buffer[..System.Math.Min(buffer.Length, 4)]);
        }

        [Theory]
        [InlineData(200)] // 40000 vertices, 199 x 199 x 2 = 79202 triangles
        [InlineData(256)] // 65536 vertices, the most whose indices fit 16 bits
        public void ADenseQuantizedMeshGridTileLoadsWhole(int side)
        {
            // A side x side vertex grid, two triangles a cell, each new vertex first used in turn.
            var order = new int[side * side];
            // -1 marks a vertex not yet used by any triangle.
            System.Array.Fill(order, -1);
            var triangles = new System.Collections.Generic.List<int>();
            for (int row = 0; row < side - 1; row++)
                for (int col = 0; col < side - 1; col++)
                {
                    int a = row * side + col, b = a + 1, c = a + side, d = c + 1;
                    triangles.AddRange(new[] { a, b, c, b, d, c });
                }
            // grid lists the vertices in first-use order and order maps each vertex to its place
            // there. High-water-mark coding needs this, because a vertex can only be new when it
            // is the next one in that order.
            var grid = new System.Collections.Generic.List<int>();
            foreach (var vertex in triangles)
                if (order[vertex] < 0) { order[vertex] = grid.Count; grid.Add(vertex); }

            var stream = new MemoryStream();
            var w = new BinaryWriter(stream);
            for (int i = 0; i < 3; i++) w.Write(0.0);
            w.Write(0f); w.Write(100f);
            for (int i = 0; i < 7; i++) w.Write(0.0);
            w.Write((uint)grid.Count);
            // x is the column times 100, y is the row times 100 and the height is 0. At side 256
            // the largest value is 25500, inside the 0..32767 range.
            foreach (var coordinate in new System.Func<int, int>[] { v => v % side * 100, v => v / side * 100, v => 0 })
            {
                int last = 0;
                foreach (var vertex in grid) { w.Write(ZigZag(coordinate(vertex) - last)); last = coordinate(vertex); }
            }
            w.Write((uint)(triangles.Count / 3));
            int highest = 0;
            foreach (var vertex in triangles)
            {
                // A vertex seen for the first time has order equal to highest, so its code is 0
                // and highest moves on by one.
                w.Write((ushort)(highest - order[vertex]));
                if (order[vertex] == highest) highest++;
            }
            w.Flush();
            stream.Position = 0;

            var mesh = Await(QuantizedMeshLoader.LoadMeshAsync(stream, CancellationToken.None));
            Assert.NotNull(mesh);
            // The vertex count is side times side, for example 40000 when side is 200.
            Assert.Equal(side * side, mesh.Value.GetUnityVertexData().Length);
            // Each triangle comes back in the grid's first-use order, its winding flipped.
            var expected = triangles.Chunk(3).SelectMany(t => new[] { order[t[2]], order[t[1]], order[t[0]] });
            Assert.Equal(expected, mesh.Value.GetTriangleData());
        }

        [Fact]
        public void AQuantizedMeshTileArrivingInSmallReadsLoadsWhole()
        {
            // The same tile as the first test, delivered in 4-byte reads, must give the same
            // triangle.
            var mesh = Await(QuantizedMeshLoader.LoadMeshAsync(new TrickleStream(QuantizedMeshTile().ToArray()), CancellationToken.None));
            Assert.NotNull(mesh);
            Assert.Equal(new[] { 2, 1, 0 }, mesh.Value.GetTriangleData());
        }

        /// <summary>
        /// Writes an uncompressed single-channel TIFF. When tiled, samples are 32-bit IEEE floats
        /// in 16x16 tiles; otherwise they are 16-bit samples in one strip covering every row. write
        /// supplies the pixel data before the directory is written.
        /// </summary>
        private static MemoryStream Tiff16(int width, int height, bool tiled, System.Action<Tiff> write)
        {
            var stream = new MemoryStream();
            using (var tiff = Tiff.ClientOpen("test", "w", stream, new TiffStream()))
            {
                tiff.SetField(TiffTag.IMAGEWIDTH, width);
                tiff.SetField(TiffTag.IMAGELENGTH, height);
                tiff.SetField(TiffTag.SAMPLESPERPIXEL, 1);
                tiff.SetField(TiffTag.PLANARCONFIG, PlanarConfig.CONTIG);
                tiff.SetField(TiffTag.PHOTOMETRIC, Photometric.MINISBLACK);
                tiff.SetField(TiffTag.COMPRESSION, Compression.NONE);
                if (tiled)
                {
                    tiff.SetField(TiffTag.BITSPERSAMPLE, 32);
                    tiff.SetField(TiffTag.SAMPLEFORMAT, SampleFormat.IEEEFP);
                    tiff.SetField(TiffTag.TILEWIDTH, 16);
                    tiff.SetField(TiffTag.TILELENGTH, 16);
                }
                else
                {
                    tiff.SetField(TiffTag.BITSPERSAMPLE, 16);
                    tiff.SetField(TiffTag.ROWSPERSTRIP, height);
                }
                write(tiff);
                tiff.WriteDirectory();
                tiff.Flush();
            }
            // A new stream over the written bytes starts reading at position 0.
            return new MemoryStream(stream.ToArray());
        }

        [Fact]
        public void GeoTiffElevationsAreDecoded()
        {
            // WCS: one 16x16 tile of float heights.
            var heights = new float[16 * 16];
            // Heights run from -10 to 117.5 in steps of 0.5, so both negative and fractional
            // values are checked.
            for (int i = 0; i < heights.Length; i++) heights[i] = i * 0.5f - 10f;
            var floatTiff = Tiff16(16, 16, true, t =>
            {
                var bytes = new byte[heights.Length * 4];
                System.Buffer.BlockCopy(heights, 0, bytes, 0, bytes.Length);
                t.WriteTile(bytes, 0, 0, 0, 0);
            });
            Assert.Equal(heights, GeotiffUtils.ExtractFloatGeoTiff(floatTiff));

            // WMS: 16-bit grey scanlines.
            var grey = new ushort[] { 0, 1, 2, 3, 1000, 2000, 65535, 7 };
            var greyTiff = Tiff16(4, 2, false, t =>
            {
                for (int row = 0; row < 2; row++)
                {
                    var bytes = new byte[8];
                    // BlockCopy offsets are in bytes, so row times 8 bytes skips one row of four
                    // ushorts.
                    System.Buffer.BlockCopy(grey, row * 8, bytes, 0, 8);
                    t.WriteScanline(bytes, row);
                }
            });
            Assert.Equal(grey, GeotiffUtils.ExtractWmsStyledTiff(greyTiff));
        }
    }
}

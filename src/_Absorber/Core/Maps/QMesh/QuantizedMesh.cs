/*
 * Parses terrain tiles from a binary stream into data a Unity mesh can use. QuantizedMeshLoader
 * runs the parse on a thread-pool task and waits for it from the player loop, returning null on
 * cancellation or failure. The QuantizedMesh constructor reads everything in one pass and in a
 * fixed order. First come a header of three doubles, two floats and seven doubles and the vertex
 * count, then the vertex data, then the triangle count and the index data. The parsed result is
 * handed out as Unity vertices and a flat int index array.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using AbsorberExtensionsLoggingZLog = _Absorber.Core.Extensions.Logging.ZLog;
using Cysharp.Threading.Tasks;
using UnityEngine;
using Microsoft.Extensions.Logging;

namespace _Absorber.Core.Maps.QMesh
{
    [AbsLog]
    public class QuantizedMeshLoader
    {
        private static System.Lazy<Microsoft.Extensions.Logging.ILogger> _loggerLazy =
            new(() => AbsorberExtensionsLoggingZLog.GetLogger<QuantizedMeshLoader>());

        private static Microsoft.Extensions.Logging.ILogger Logger => _loggerLazy.Value;

        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void OnRuntimeInitializeOnLoadMethod()
        {
            if (_loggerLazy.IsValueCreated)
                _loggerLazy = new(() => AbsorberExtensionsLoggingZLog.GetLogger<QuantizedMeshLoader>());
        }

        public static async UniTask<QuantizedMesh?> LoadMeshAsync(Stream dataStream, System.Threading.CancellationToken token)
        {
            // The token only stops the task from starting; once the parse is running, it finishes
            // even if cancellation is requested.
            var task = System.Threading.Tasks.Task.Run(() => new QuantizedMesh(dataStream), token);
            // Polls for completion once per Update without blocking the main thread; cancelling
            // the token ends the wait.
            await UniTask.WaitUntil(() => task.IsCompleted, PlayerLoopTiming.Update, token);

            // Exceptions from the parse, such as the count checks in the constructor, become a
            // null result and are not rethrown.
            if (token.IsCancellationRequested || task.IsFaulted)
                return null;

            return task.Result;
        }
    }

    /// <summary>
    /// Immutable once built; the vertex and index data live in readonly fields and are reached only
    /// through private properties.
    /// </summary>
    public readonly struct QuantizedMesh : IEquatable<QuantizedMesh>
    {
        public QMeshTilingSchema TileType => _tileType;
        public QMeshProjection Projection => _tileProjection;

        public QuantizedMeshHeader Header => _header;
        private QMeshVertexData VertexData => _vertexData;
        private QMeshIndexData16 IndexData => _indexData;

        private readonly QMeshTilingSchema _tileType;
        private readonly QMeshProjection _tileProjection;
        private readonly QuantizedMeshHeader _header;
        private readonly QMeshVertexData _vertexData;
        private readonly QMeshIndexData16 _indexData;

        /// <summary>
        /// Initiate a QuantizedMesh from a byte stream
        /// </summary>
        /// <param name="dataStream">The datastream to load from</param>
        /// <param name="tileSchema">The quantized meshes's tiling schema</param>
        /// <exception cref="ArgumentException"></exception>
        public QuantizedMesh(Stream dataStream, QMeshTilingSchema tileSchema = QMeshTilingSchema.TMS,
            QMeshProjection tileProjection = QMeshProjection.Geodetic)
        {
            _tileType = tileSchema;
            _tileProjection = tileProjection;

            // Disposing the reader also closes dataStream, so the stream cannot be reused after
            // construction.
            using var reader = new BinaryReader(dataStream);
            // The header takes 3 * 8 + 2 * 4 + 7 * 8 = 88 bytes, read little-endian as
            // BinaryReader always does, in the order the QuantizedMeshHeader arguments take them.
            var headerString = new QuantizedMeshHeader(
                reader.ReadDouble(),
                reader.ReadDouble(),
                reader.ReadDouble(),
                reader.ReadSingle(),
                reader.ReadSingle(),
                reader.ReadDouble(),
                reader.ReadDouble(),
                reader.ReadDouble(),
                reader.ReadDouble(),
                reader.ReadDouble(),
                reader.ReadDouble(),
                reader.ReadDouble());
            _header = headerString;

            var vertCount = reader.ReadUInt32();
            // 16-bit indices reach vertices 0 to 65535, so at most 65536 vertices are accepted; a
            // count of 65537 throws.
            if (vertCount > ushort.MaxValue + 1)
                throw new ArgumentException(
                    $"QMesh Data Stream had a vertex count of {vertCount}, which is larger than the max of {ushort.MaxValue + 1}!");

            _vertexData = new QMeshVertexData(vertCount);

            // Reads straight from dataStream where the reader's reads stopped. The reader then
            // reads the triangle count from the next bytes, so the buffers must consume exactly
            // their own bytes.
            VertexData.LoadBuffers(dataStream);

            var triCount = reader.ReadUInt32();
            // The 16-bit limit is on the vertex indices (checked above), not on the triangle count;
            // counts are rejected only when their 16-bit index bytes (six per triangle) would not
            // fit one buffer.
            if (triCount > int.MaxValue / 6)
                throw new ArgumentException(
                    $"QMesh Data Stream had a triangle count of {triCount}, which is larger than the max of {int.MaxValue / 6}!");

            _indexData = new QMeshIndexData16(triCount);

            IndexData.LoadTriangles(dataStream);
        }

        public Vector3[] GetUnityVertexData() => VertexData.GetUnityVertexData();

        /// <summary>
        /// Flattens each triangle into three ints, the layout Unity mesh triangle arrays use; for
        /// example, triangle 2 fills slots 6, 7 and 8.
        /// </summary>
        public int[] GetTriangleData()
        {
            var indices = IndexData;
            var indexData = new int[indices.TriangleCount * 3];
            for (var i = 0; i < indices.TriangleCount; i++)
            {
                var outData = i * 3;

                indices.GetTriangle(i, out var first, out var second, out var third);
                indexData[outData] = (int)first;
                indexData[outData + 1] = (int)second;
                indexData[outData + 2] = (int)third;
            }

            return indexData;
        }

        public override string ToString()
        {
            var builder = new System.Text.StringBuilder();
            builder.Append("QuantizedMesh");
            builder.Append(" { ");
            if (PrintMembers(builder))
                builder.Append(' ');
            builder.Append('}');
            return builder.ToString();
        }

        private bool PrintMembers(System.Text.StringBuilder builder)
        {
            builder.Append("TileType = ");
            builder.Append(TileType.ToString());
            builder.Append(", Projection = ");
            builder.Append(Projection.ToString());
            builder.Append(", Header = ");
            builder.Append(Header.ToString());
            return true;
        }

        public static bool operator !=(QuantizedMesh left, QuantizedMesh right) => !(left == right);

        public static bool operator ==(QuantizedMesh left, QuantizedMesh right) => left.Equals(right);

        public override int GetHashCode()
        {
            // Folds each field's hash into the running value with the same multiplier, so the
            // order of the fields affects the result.
            return (((EqualityComparer<QMeshTilingSchema>.Default.GetHashCode(this._tileType) * -1521134295 +
                     EqualityComparer<QMeshProjection>.Default.GetHashCode(this._tileProjection)) *
                    -1521134295 + EqualityComparer<QuantizedMeshHeader>.Default.GetHashCode(this._header)) *
                    -1521134295 + EqualityComparer<QMeshVertexData>.Default.GetHashCode(this._vertexData)) * -1521134295 +
                   EqualityComparer<QMeshIndexData16>.Default.GetHashCode(this._indexData);
        }

        public override bool Equals(object obj) => obj is QuantizedMesh other && this.Equals(other);

        /// <summary>
        /// Two meshes are equal only when schema, projection, header, vertex data and index data
        /// all compare equal through their default comparers.
        /// </summary>
        public bool Equals(QuantizedMesh other) => EqualityComparer<QMeshTilingSchema>.Default.Equals(this._tileType, other._tileType) &&
                                                   EqualityComparer<QMeshProjection>.Default.Equals(this._tileProjection, other._tileProjection) &&
                                                   EqualityComparer<QuantizedMeshHeader>.Default.Equals(this._header, other._header) &&
                                                   EqualityComparer<QMeshVertexData>.Default.Equals(this._vertexData, other._vertexData) &&
                                                   EqualityComparer<QMeshIndexData16>.Default.Equals(this._indexData, other._indexData);
    }

}

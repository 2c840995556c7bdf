/*
 * Holds and decodes the parts of a quantized mesh terrain tile. The header record keeps tile
 * center, height range, bounding sphere and horizon occlusion point. The vertex struct reads three
 * delta- and zigzag-encoded ushort arrays from a stream and turns them into Unity vectors in the
 * -1 to 1 range; the index struct reads a high-water-mark encoded triangle list. Each Load method
 * must run before the matching getters, since the arrays start zeroed.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using UnityEngine;

namespace _Absorber.Core.Maps.QMesh;

/// <summary>
/// Sequential layout keeps the fields in their declared order.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
public readonly record struct QuantizedMeshHeader(
    double CenterX,
    double CenterY,
    double CenterZ,
    float MinimumHeight,
    float MaximumHeight,
    double BoundingSphereCenterX,
    double BoundingSphereCenterY,
    double BoundingSphereCenterZ,
    double BoundingSphereRadius,
    double HorizonOcclusionPointX,
    double HorizonOcclusionPointY,
    double HorizonOcclusionPointZ);

[StructLayout(LayoutKind.Sequential)]
internal readonly record struct QMeshVertexData(uint VertexCount)
{
    // vertices
    private readonly ushort[] U = new ushort[VertexCount];
    private readonly ushort[] V = new ushort[VertexCount];
    private readonly ushort[] Height = new ushort[VertexCount];

    /// <summary>
    /// Zigzag decoding: even inputs give non-negative values and odd inputs negative ones, e.g. 4
    /// gives 2 and 3 gives -2.
    /// </summary>
    private static int ZigZag(int value)
    {
        return (value >> 1) ^ -(value & 1);
    }

    public void LoadBuffers(Stream dataStream)
    {
        // Each array holds VertexCount ushorts of two bytes each, so one byte buffer of this size
        // is reused for U, V and Height in turn.
        var length = VertexCount * 2u;
        var buffer = new byte[length];

        var readLength = dataStream.ReadAtLeast(buffer, buffer.Length, throwOnEndOfStream: false);
        // A short read means the stream ended early; an exception is thrown before anything is
        // copied into the array.
        if (readLength != length)
            throw new ArgumentOutOfRangeException(nameof(dataStream),
                $"QMesh DataStream CRC failed loading U value array. Expected {length} elements but read {readLength}");
        Buffer.BlockCopy(buffer, 0, U, 0, (int)length);

        readLength = dataStream.ReadAtLeast(buffer, buffer.Length, throwOnEndOfStream: false);
        if (readLength != length)
            throw new ArgumentOutOfRangeException(nameof(dataStream),
                $"QMesh DataStream CRC failed loading V value array. Expected {length} elements but read {readLength}");
        Buffer.BlockCopy(buffer, 0, V, 0, (int)length);

        readLength = dataStream.ReadAtLeast(buffer, buffer.Length, throwOnEndOfStream: false);
        if (readLength != length)
            throw new ArgumentOutOfRangeException(nameof(dataStream),
                $"QMesh DataStream CRC failed loading Height value array. Expected {length} elements but read {readLength}");
        Buffer.BlockCopy(buffer, 0, Height, 0, (int)length);

        ushort u = 0;
        ushort v = 0;
        ushort height = 0;

        // Each stored value is a delta from the previous vertex; the running sums wrap modulo
        // 65536 through the ushort casts.
        for (var i = 0; i < VertexCount; i++)
        {
            // unpack and unzigzag the u/v/height
            u = (ushort)(u + ZigZag(U[i]));
            v = (ushort)(v + ZigZag(V[i]));
            height = (ushort)(height + ZigZag(Height[i]));

            // Assign back to the buffers
            U[i] = u;
            V[i] = v;
            Height[i] = height;
        }
    }

    internal Vector3[] GetUnityVertexData()
    {
        var elements = (int)VertexCount;
        var dataBuffer = new Vector3[elements];


        for (var i = 0; i < elements; i++)
        {
            // Height becomes the Y axis and V the Z axis.
            dataBuffer[i] = new Vector3(Lerp(U[i]), Lerp(Height[i]), Lerp(V[i]));
        }

        return dataBuffer;
    }

    private static float Lerp(ushort value)
    {
        // Maps 0 to -1 and 32767 to 1; Mathf.Lerp clamps, so larger values also give 1.
        var lerp = value / (float)short.MaxValue;
        return Mathf.Lerp(-1, 1, lerp);
    }
}

internal readonly record struct QMeshIndexData16(uint TriangleCount)
{
    //indices
    private readonly ushort[] Indices = new ushort[TriangleCount*3];
    
    public void GetTriangle(int index, out uint i1, out uint i2, out uint i3)
    {
        var baseIndex = index * 3;
        // Indices are returned in reverse order, which flips the triangle winding.
        i1 = Indices[baseIndex + 2];
        i2 = Indices[baseIndex + 1];
        i3 = Indices[baseIndex];
    }
    public void LoadTriangles(Stream dataStream)
    {
        var length = TriangleCount * 3u * 2u; // sizeof(ushort) == 2
        var buffer = new byte[length];

        var readLength = dataStream.ReadAtLeast(buffer, buffer.Length, throwOnEndOfStream: false);
        if (readLength != length)
            throw new ArgumentOutOfRangeException(nameof(dataStream),
                $"QMesh DataStream CRC failed loading Indices value array. Expected {length} elements but read {readLength}");
        Buffer.BlockCopy(buffer, 0, Indices, 0, (int)length);

        // High-water-mark decoding: each index is highest minus the stored code, and a zero code
        // introduces a new index, so codes 0,0,0,1 decode to 0,1,2,2.
        ushort highest = 0;
        for (uint i = 0; i < Indices.Length;  i++)
        {
            var index = Indices[i];
            Indices[i] = (ushort)(highest - index);
            if (index == 0)
            {
                highest++;
            }
        }
    }
}

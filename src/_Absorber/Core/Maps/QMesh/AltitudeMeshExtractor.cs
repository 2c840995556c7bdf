/*
 * Turns terrain meshes into grids of elevation values on the GPU. Each mesh is drawn from above by
 * an orthographic camera into a 32 by 32 depth texture. The DepthToElevation kernel then converts
 * that depth, using the given minimum and maximum heights, into a 1024-float buffer that is read
 * back asynchronously. GeoToMercatorMesh fills one such buffer per tile and runs the
 * GeographicExtractor kernel over both, using a start pixel and a pixel count. The shader, its
 * kernel indices and the render texture pool are static, set up on first use and shared by every
 * call.
 */
using System;
using System.Collections.Generic;
using _Absorber.Core.ObjectPool;
using Cysharp.Threading.Tasks;
using System.Threading;
using Unity.Collections;
using UnityEngine;
using UnityEngine.Experimental.Rendering;
using UnityEngine.Rendering;
using Matrix4x4 = UnityEngine.Matrix4x4;
using Microsoft.Extensions.Logging;
using Vector3 = UnityEngine.Vector3;
using ZLogger;
using AbsorberExtensionsLoggingZLog = _Absorber.Core.Extensions.Logging.ZLog;

namespace _Absorber.Core.Maps.QMesh
{
    [AbsLog]
    // ReSharper disable once InconsistentNaming
    public class AltitudeMeshExtractor
    {
        /// <summary>
        /// Sets the texture width and height, the 32 * 32 = 1024 floats in each buffer, and the 32
        /// / 8 = 4 thread groups dispatched along each axis.
        /// </summary>
        private const int Resolution = 32;

        #region RenderSetup

        /// <summary>
        /// The colour format is None and only a depth-stencil format is given, so the render keeps
        /// just depth. The temporary target and the pooled textures are built from this same
        /// descriptor, which lets CopyTexture copy between them.
        /// </summary>
        private static readonly RenderTextureDescriptor TextureDescriptor = new()
        {
            autoGenerateMips = false,
            bindMS = false,
            memoryless = RenderTextureMemoryless.Color | RenderTextureMemoryless.MSAA,
            graphicsFormat = GraphicsFormat.None,
            depthStencilFormat = GraphicsFormat.D32_SFloat_S8_UInt,
            depthBufferBits = 32,
            dimension = TextureDimension.Tex2D,
            enableRandomWrite = false,
            height = Resolution,
            width = Resolution,
            mipCount = 0,
            msaaSamples = 1,
            sRGB = false,
            volumeDepth = 1
        };

        /// <summary>
        /// Orthographic projection over -1 to 1 on every axis, so only geometry inside that cube
        /// after the view transform lands on the texture.
        /// </summary>
        private static readonly Matrix4x4 ProjectionMatrix = Matrix4x4.Ortho(-1, 1, -1, 1, -1, 1);

        private static readonly Matrix4x4 LookMatrix =
            Matrix4x4.LookAt(Vector3.zero, Vector3.down, Vector3.forward);

        private static readonly Matrix4x4 ScaleMatrix = Matrix4x4.TRS(Vector3.zero, Quaternion.identity,
            new Vector3(1, 1, -1));

        /// <summary>
        /// The z flip follows Unity's convention that view space looks along negative z. Combined
        /// with LookAt, the camera sees the mesh straight from above, with forward as the texture's
        /// up.
        /// </summary>
        private static readonly Matrix4x4 ViewMatrix = ScaleMatrix * LookMatrix.inverse;

        private static readonly Material RenderMat = new(Shader.Find("Unlit/Texture"));

        private static RenderTexturePool _renderTexturePool;

        private static readonly int NameId = Shader.PropertyToID("TempRenderTarget");

        #endregion

        #region Compute Shader

        private static readonly System.Lazy<ComputeShader> ShaderLazy = new(() => Resources.Load<ComputeShader>("QMeshExtractor"));
        private static ComputeShader ExtractShader => ShaderLazy.Value;

        private static int? _depthKern;
        private static int? _geoKern;

        private static readonly int InputId = Shader.PropertyToID("Input");
        private static readonly int ElevationsId = Shader.PropertyToID("Elevations");
        private static readonly int MinHeightId = Shader.PropertyToID("MinHeight");
        private static readonly int MaxHeightId = Shader.PropertyToID("MaxHeight");
        private static readonly int SouthTileId = Shader.PropertyToID("SouthTile");
        private static readonly int NorthTileId = Shader.PropertyToID("NorthTile");
        private static readonly int ResultId = Shader.PropertyToID("Result");
        private static readonly int StartPixelId = Shader.PropertyToID("StartPixel");
        private static readonly int PixelCountId = Shader.PropertyToID("PixelCount");

        #endregion

        #region Logging

        private static System.Lazy<Microsoft.Extensions.Logging.ILogger> _loggerLazy =
            new(() => AbsorberExtensionsLoggingZLog.GetLogger<AltitudeMeshExtractor>());

        private static Microsoft.Extensions.Logging.ILogger Logger => _loggerLazy.Value;

        /// <summary>
        /// Runs before scene load and swaps in a fresh lazy logger if one was already created, so a
        /// logger from an earlier play session is not kept in the static.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void OnRuntimeInitializeOnLoadMethod()
        {
            if (_loggerLazy.IsValueCreated)
                _loggerLazy = new(() => AbsorberExtensionsLoggingZLog.GetLogger<AltitudeMeshExtractor>());
        }

        #endregion

        #region Entry Functions

        // ReSharper disable once InconsistentNaming
        public static async UniTask<float[]> GeoToMercatorMesh(Mesh south, Mesh north, float southMin, float southMax,
            float northMin, float northMax, double northPos, double southPos, CancellationToken token = default)
        {
            _geoKern ??= ExtractShader.FindKernel("GeographicExtractor");
            var resultsBuffer = new ComputeBuffer(Resolution * Resolution, sizeof(float));
            using (resultsBuffer)
            {
                var southBuffer = new ComputeBuffer(Resolution * Resolution, sizeof(float));
                using (southBuffer)
                {
                    ExtractDepthData(south, southBuffer, southMin, southMax);
                    // When both tiles are the same mesh, the south buffer is reused for north
                    // instead of being rendered twice. ownedNorthBuffer is then null, so the
                    // shared buffer is disposed only by its own using block.
                    var northBuffer = north != south ? new ComputeBuffer(Resolution * Resolution, sizeof(float)) : southBuffer;
                    using var ownedNorthBuffer = ReferenceEquals(northBuffer, southBuffer) ? null : northBuffer;
                    if (!ReferenceEquals(northBuffer, southBuffer))
                        ExtractDepthData(north, northBuffer, northMin, northMax);

                    ExtractShader.SetBuffer(_geoKern.Value, SouthTileId, southBuffer);
                    ExtractShader.SetBuffer(_geoKern.Value, NorthTileId, northBuffer);

                    // The integer part of a position picks the tile and the fraction picks the
                    // pixel, e.g. southPos 3.25 gives tile 3 and pixel (int)(0.25 * 32) = 8.
                    var southPosModifier = southPos - (int)southPos;
                    var startPix = new TilePixel((int)southPos, (int)(southPosModifier * Resolution));
                    ExtractShader.SetInt(StartPixelId, startPix.PixelId);

                    var northPosModifier = northPos - (int)northPos;
                    var endPix = new TilePixel((int)northPos, (int)(northPosModifier * Resolution));
                    // Counts pixels from start to end across at most one tile boundary. Start tile
                    // 3 pixel 8 to end tile 4 pixel 4 gives (32 - 8) + 4 = 28; both in one tile
                    // with pixels 8 and 20 gives 12.
                    var pixelJump = startPix.TileId != endPix.TileId
                        ? (Resolution - startPix.PixelId) + endPix.PixelId
                        : endPix.PixelId - startPix.PixelId;

                    ExtractShader.SetInt(PixelCountId, pixelJump);

                    ExtractShader.SetBuffer(_geoKern.Value, ResultId, resultsBuffer);
                    ExtractShader.Dispatch(_geoKern.Value, Resolution / 8, Resolution / 8, 1);

                    // The using blocks close only after this await, so the buffers stay alive
                    // until the GPU readback finishes.
                    var request = await AsyncGPUReadback.Request(resultsBuffer).ToUniTask(cancellationToken: token);

                    if (token.IsCancellationRequested)
                        return null;

                    // A readback error returns null here without logging, and any successful data
                    // is copied into a managed array.
                    return request.hasError ? null : request.GetData<float>().ToArray();
                }
            }
        }

        /// <summary>
        /// Renders one mesh and reads back its 32 by 32 elevations. Returns null on cancellation or
        /// readback error; otherwise it returns the request's NativeArray itself rather than a
        /// managed copy.
        /// </summary>
        public static async UniTask<NativeArray<float>?> ExtractDepthData(Mesh mesh, float minHeight, float maxHeight, CancellationToken token = default)
        {
            var buffer = new ComputeBuffer(Resolution * Resolution, sizeof(float));
            using (buffer)
            {
                ExtractDepthData(mesh, buffer, minHeight, maxHeight);
                var request = await AsyncGPUReadback.Request(buffer).ToUniTask(cancellationToken: token);

                if (token.IsCancellationRequested)
                    return null;
                if (!request.hasError) return request.GetData<float>();

                Logger.ZLogError($"Error extracting mesh data!");
                return null;
            }
        }

        #endregion

        #region Helpers

        private static void CreateDepthTexture(Mesh mesh, RenderTexture targetTexture)
        {
            // The commands run at once, in recorded order: clear, set the overhead camera, draw
            // the mesh at the origin, copy into the caller's texture, then free the temporary
            // target. The release must come after the copy.
            var buffer = new CommandBuffer();
            using (buffer)
            {
                buffer.name = BufferName;
                buffer.GetTemporaryRT(NameId, TextureDescriptor);
                var target = new RenderTargetIdentifier(NameId);
                buffer.SetRenderTarget(target);
                buffer.ClearRenderTarget(true, true, Color.black);
                buffer.SetViewProjectionMatrices(ViewMatrix, ProjectionMatrix);
                buffer.DrawMesh(mesh, Matrix4x4.identity, RenderMat);
                buffer.CopyTexture(target, targetTexture);
                buffer.ReleaseTemporaryRT(NameId);
                Graphics.ExecuteCommandBuffer(buffer);
            }
        }

        /// <summary>
        /// Renders the mesh into a pooled texture and queues the DepthToElevation kernel, which
        /// reads that texture as Input and writes into the caller's buffer. Nothing is read back
        /// here.
        /// </summary>
        private static void ExtractDepthData(Mesh mesh, ComputeBuffer buffer, float minHeight, float maxHeight)
        {
            _depthKern ??= ExtractShader.FindKernel("DepthToElevation");
            if (_renderTexturePool == null)
            {
                _renderTexturePool?.Clear();
                _renderTexturePool?.Dispose();

                // Built once with the same descriptor as the render target, so every pooled
                // texture matches the copy source.
                _renderTexturePool = new RenderTexturePool(TextureDescriptor);
            }

            // The texture is taken from the pool and returned once the dispatch is queued.
            var targetTexture = _renderTexturePool.Get();
            CreateDepthTexture(mesh, targetTexture);
            ExtractShader.SetTexture(_depthKern.Value, InputId, targetTexture);
            ExtractShader.SetFloat(MinHeightId, minHeight);
            ExtractShader.SetFloat(MaxHeightId, maxHeight);
            ExtractShader.SetBuffer(_depthKern.Value, ElevationsId, buffer);
            ExtractShader.Dispatch(_depthKern.Value, Resolution / 8, Resolution / 8, 1);
            _renderTexturePool.Release(targetTexture);
        }

        /// <summary>
        /// Pairs a tile index with a pixel offset inside that tile. Equality and the hash cover
        /// both fields, while GeoToMercatorMesh compares only TileId.
        /// </summary>
        private struct TilePixel : IEquatable<TilePixel>
        {
            public TilePixel(int TileId, int PixelId)
            {
                this.TileId = TileId;
                this.PixelId = PixelId;
            }

            public int TileId { get; set; }

            public int PixelId { get; set; }

            public override string ToString()
            {
                var builder = new System.Text.StringBuilder();
                builder.Append("TilePixel");
                builder.Append(" { ");
                if (this.PrintMembers(builder))
                    builder.Append(' ');

                builder.Append('}');
                return builder.ToString();
            }

            private bool PrintMembers(System.Text.StringBuilder builder)
            {
                builder.Append("TileId = ");
                builder.Append(this.TileId.ToString());
                builder.Append(", PixelId = ");
                builder.Append(this.PixelId.ToString());
                return true;
            }

            public static bool operator !=(TilePixel left, TilePixel right) => !(left == right);
            public static bool operator ==(TilePixel left, TilePixel right) => left.Equals(right);

            public override int GetHashCode()
            {
                return EqualityComparer<int>.Default.GetHashCode(this.TileId) * -1521134295 + EqualityComparer<int>.Default.GetHashCode(this.PixelId);
            }

            public override bool Equals(object obj) => obj is TilePixel other ? this.Equals(other) : false;

            public bool Equals(TilePixel other) => EqualityComparer<int>.Default.Equals(this.TileId, other.TileId) && EqualityComparer<int>.Default.Equals(this.PixelId, other.PixelId);

            public void Deconstruct(out int TileId, out int PixelId)
            {
                TileId = this.TileId;
                PixelId = this.PixelId;
            }
        }

        /// <summary>
        /// Name given to the command buffer, which Unity's profiling and frame debugging tools
        /// display.
        /// </summary>
        private const string BufferName = "AltitudeMeshExtractor_CreateDepthTexture";

        #endregion
    }
}

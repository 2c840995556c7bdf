/*
 * Converts a square, linear RGB texture into one float elevation per pixel on the GPU. A shared
 * compute shader is loaded and validated once, after the first scene loads. Each request then
 * checks its texture against the shader's thread-group size and owns one output buffer. RunShader
 * dispatches the chosen kernel and reads that buffer back into a NativeArray asynchronously. A
 * request must be constructed after bootstrap and disposed by its owner to release the GPU buffer.
 */
using System;
using System.Threading;
using Absorber;
using Cysharp.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Unity.Collections;
using UnityEngine;
using UnityEngine.Rendering;
using ZLogger;

namespace _Absorber.Core.Jobs.Compute
{
    [AbsLog]
    public partial class RgbToElevationRequest : IDisposable
    {
        private static readonly int InputId = Shader.PropertyToID("Input");
        private static readonly int ElevationsId = Shader.PropertyToID("Elevations");
        private static readonly int ResolutionId = Shader.PropertyToID("Resolution");
        
        private Texture _texture;
        private readonly int _resolution;
        private readonly ComputeBuffer _elevationBuffer;
        private readonly int _groupCount;
        
        private static ComputeShader _shader = null!;
        private static int _groupSize;
        private static int _mapboxKernelId;
        private static int _terrariumKernelId;
        private const string MapBoxKernelName = "RgbToElevation";
        private const string TerrariumKernelName = "TerrariumToElevation";

        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.AfterSceneLoad)]
        private static void Bootstrap()
        {
            var shader = Resources.Load<ComputeShader>(MapBoxKernelName);
            LoadComputeShader(shader);
        }

        private static void LoadComputeShader(ComputeShader shader)
        {
            // Check for kernel validity
            if (!shader.HasKernel(MapBoxKernelName))
                throw new ArgumentException("Invalid Compute Shader! Expected RgbToElevation shader");

            _shader = shader;

            _mapboxKernelId = shader.FindKernel(MapBoxKernelName);
            _terrariumKernelId = shader.FindKernel(TerrariumKernelName);

            // The group size is read from the first kernel and used for both kernels; it must be
            // square in X and Y with Z equal to 1, because Dispatch uses the same group count on
            // both axes.
            _shader.GetKernelThreadGroupSizes(0, out var threadGroupX, out var threadGroupY, out var threadGroupZ);
            if (threadGroupX != threadGroupY || threadGroupZ != 1u)
            {
                throw new ArgumentException("Invalid compute shader! Kernel Group Sizes must be of format (N,N,1)");
            }

            _groupSize = (int)threadGroupX;
        }


        public RgbToElevationRequest(Texture texture)
        {
            if (_shader == null) 
                throw new ArgumentException("Compute shader was not loaded successfully! Check bootstrapper!");
            
            _resolution = texture.width;
            // E.g. with a group size of 8, a 256x256 texture gives 32 groups per axis, while
            // 250x250 is rejected because 250 % 8 is 2.
            if (_resolution != texture.height || _resolution % _groupSize != 0)
                throw new ArgumentException($"Input texture must have a square resolution divisible by {_groupSize}");
            if (texture.isDataSRGB)
                throw new ArgumentException("Input texture must be linear and not sRGB!");
            // Gives the group count per axis for Dispatch; the buffer below holds one 4-byte float
            // per pixel, so 256x256 needs 65536 elements.
            _groupCount = _resolution / _groupSize;
            _texture = texture;
            // Generate Buffer for shader output
            _elevationBuffer = new ComputeBuffer(_resolution * _resolution, 1 * 4);
        }

        public void Dispose()
        {
            _texture = null;
            _elevationBuffer.Release();
        }

        public async UniTask<NativeArray<float>?> RunShader(RequestTypes requestType, CancellationToken token)
        {
            if (_shader == null)
                throw new ArgumentNullException();
            int kernel = requestType switch
            {
                RequestTypes.MapBox => _mapboxKernelId,
                RequestTypes.Terrarium => _terrariumKernelId,
                _ => throw new ArgumentOutOfRangeException()
            };
            // Bindings are set on the shared static shader just before Dispatch, so the texture,
            // buffer and resolution used are those of this request.
            _shader.SetTexture(kernel, InputId, _texture);
            _shader.SetBuffer(kernel, ElevationsId, _elevationBuffer);
            _shader.SetInt(ResolutionId, _resolution);
            _shader.Dispatch(kernel, _groupCount, _groupCount, 1);

            // The Persistent allocation survives the await. On success the caller owns the array
            // and must dispose it; every failure path after this point disposes it here and
            // returns null.
            var result = new NativeArray<float>((_resolution)*(_resolution), Allocator.Persistent);
            
            try
            {
                var request = await AsyncGPUReadback.RequestIntoNativeArray(ref result, _elevationBuffer);
                // The token is checked only after the readback finishes, so cancellation discards
                // the result but does not stop the GPU work.
                if (request.done && !request.hasError && !token.IsCancellationRequested )
                    return result;
                result.Dispose();
                return null;
            }
            catch (Exception e)
            {
                Logger.ZLogError($"{e}");
                result.Dispose();
                return null;
            }
        }

        public enum RequestTypes
        {
            MapBox,
            Terrarium
        }
    }
}

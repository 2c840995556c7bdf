/*
 * Builds the depth and normal arrays on the GPU. RunRequest binds the working and model textures
 * to two compute kernels, dispatches them into two compute buffers, and starts asynchronous
 * readbacks that copy those buffers into the base class's native arrays. Only the depth readback
 * drives IsDone and raises OnRequestFinished, passing the map state and frame captured at
 * dispatch. SetupRequest must run before RunRequest so the kernels see the current matrix,
 * distance and map size, and Dispose cancels outstanding readbacks through a shared token.
 */
using System;
using System.Threading;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.Maps.Jobs;
using Cysharp.Threading.Tasks;
using Unity.Collections;
using UnityEngine.Rendering;
using UnityEngine.TestTools;
using ZLogger;

using Microsoft.Extensions.Logging;
using ILogger = Microsoft.Extensions.Logging.ILogger;
using UnityEngine;

namespace _Absorber.Core.Services.Camera
{
    [ExcludeFromCoverage]
    [AbsLog]
    public class CamHeightDataShaderRequest : CamHeightDataRequest
    {
        /// <summary>
        /// Same logger reset as the base class, applied to this type's own logger.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void OnRuntimeInitializeOnLoadMethod()
        {
            if (_loggerLazy.IsValueCreated)
                _loggerLazy = new (ZLog.GetLogger<CamHeightDataShaderRequest>);
        }
        
        static Lazy<ILogger> _loggerLazy = new (ZLog.GetLogger<CamHeightDataShaderRequest>);
        static ILogger Logger => _loggerLazy.Value;

        private ComputeShader _shader;
        private ComputeBuffer _posBuff;
        private ComputeBuffer _normBuff;

        /// <summary>
        /// These IDs are shared by all instances and are reassigned, with the same values, by every
        /// constructor.
        /// </summary>
        static int inputId;
        static int modelInputId;
        static int depthOutId;
        static int localToWorldId;
        static int resolutionId;
        static int focallenId;
        static int mapSizeId;
        static int normalOutId;

        CancellationTokenSource cts;

        /// <summary>
        /// Each requester tracks one readback, and only posRequester's flag drives IsDone.
        /// </summary>
        AsyncGPURequest posRequester;
        AsyncGPURequest normRequester;


        public override MapJobStruct HistoricalData {get;protected set;}
        public override MapFrameVars HistoricalFrame {get;protected set;}
        public override bool IsDone => posRequester.isDone;

        public CamHeightDataShaderRequest(RenderTexture targetTexture, ComputeShader shader, int resolution) : base(targetTexture, resolution)
        {
            _shader = shader;
            cts = new();

            // Strides of 4 and 12 bytes match float and Vector3, the element types the readbacks
            // copy into.
            _posBuff = new(_resolution * _resolution, sizeof(float));
            _normBuff = new(_resolution * _resolution, sizeof(float) * 3);

            inputId = Shader.PropertyToID("Input");
            modelInputId = Shader.PropertyToID("ModelInput");
            depthOutId = Shader.PropertyToID("DepthOut");
            localToWorldId = Shader.PropertyToID("LocalToWorld");
            resolutionId = Shader.PropertyToID("Resolution");
            focallenId = Shader.PropertyToID("FocalLength");
            mapSizeId = Shader.PropertyToID("MapSize");
            normalOutId = Shader.PropertyToID("NormalOut");

            // Resolution is set once here, while the matrix, distance and map size are set for
            // each run in SetupRequest.
            _shader.SetInt(resolutionId, resolution);

            posRequester = new();
            normRequester = new();
        }

        internal sealed class AsyncGPURequest
        {
            public ComputeBuffer targetBuff;
            public bool isDone = true;

            public async UniTask RequestDepthAsync<T>(NativeArray<T> buf, CancellationToken token) where T : struct
            {
                // Returns before clearing isDone when the array has been disposed, so a disposed
                // request still reports done.
                if (!buf.IsCreated) return;
                // isDone stays false after a cancellation, so later requests are
                // blocked.
                isDone = false;
                // The readback completes in EarlyUpdate of a later frame.
                var req = await AsyncGPUReadback.Request(targetBuff).ToUniTask(timing: PlayerLoopTiming.EarlyUpdate, cancellationToken: token);
                if (token.IsCancellationRequested) return;
                // On error the array keeps its previous contents, and isDone is restored so the
                // next request can start.
                if (req.hasError)
                {
                    CamHeightDataShaderRequest.Logger.ZLogWarning($"GPU Readback request for CamHeightData had an error. Stale data will be used!");
                    isDone = true;
                    return;
                }
                // Copies straight into the caller's persistent array; the readback's own buffer is
                // not kept.
                req.GetData<T>().CopyTo(buf);

                isDone = true;
            }
        }

        public override void Dispose()
        {
            base.Dispose();
            // Cancelling makes pending readbacks return at the token check, before they copy into
            // the arrays that base.Dispose just released.
            if (cts != null)
                cts?.Cancel();
            if (_posBuff != null)
                _posBuff.Release();
            if (_normBuff != null)
                _normBuff.Release();
        }

        public override void RunRequest(MapJobStruct currentMapState, MapFrameVars currentFrame)
        {
            // Kernel 0 writes depth into _posBuff and kernel 1 writes normals into _normBuff; both
            // read the same two textures.
            _shader.SetTexture(0, inputId, workingTexture);
            _shader.SetTexture(1, inputId, workingTexture);
            _shader.SetTexture(0, modelInputId, modelTexture);
            _shader.SetTexture(1, modelInputId, modelTexture);
            _shader.SetBuffer(0, depthOutId, _posBuff);
            _shader.SetBuffer(1, normalOutId, _normBuff);
            // The group count is the resolution divided by 8, rounded up: 512 gives 64, and 100
            // would give 13.
            int x = Mathf.CeilToInt(_resolution / 8f);
            _shader.Dispatch(0, x, x, 1);
            _shader.Dispatch(1, x, x, 1);

            posRequester.targetBuff = _posBuff;
            // The continuation also runs after a readback error or a skipped copy, so
            // OnRequestFinished can fire with older depth but with the current state and frame.
            posRequester.RequestDepthAsync(localDepthPoints, cts.Token).ContinueWith(() =>
            {
                HistoricalFrame = currentFrame;
                HistoricalData = currentMapState;
                OnRequestFinished?.Invoke();

            }).Forget(); 
            
            normRequester.targetBuff = _normBuff;
            // The normal readback is not awaited, so normals may still be arriving when
            // OnRequestFinished fires.
            normRequester.RequestDepthAsync(normalPoints, cts.Token).Forget(); 
            
        }

        public override void SetupRequest(Matrix4x4 localToWorld, float focalLength, float[] mapDimention)
        {
            base.SetupRequest(localToWorld, focalLength, mapDimention);
            // Called before each RunRequest so the kernels use this run's values.
            _shader.SetMatrix(localToWorldId, localToWorld);
            _shader.SetFloat(focallenId, focalLength);
            _shader.SetFloats(mapSizeId, mapDimention);
        }
    }
}

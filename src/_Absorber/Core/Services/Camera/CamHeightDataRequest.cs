/*
 * Defines the shared base of the height requests. It owns persistent depth and normal arrays of
 * resolution squared entries, the camera parameters for the next run, and the OnRequestFinished
 * callback. Subclasses report when they are done and fill the arrays in RunRequest, and
 * SetupRequest is called before each run. Disposal releases the arrays and, if that throws,
 * retries one frame later.
 */
using System;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.Maps.Jobs;
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.TestTools;
using ZLogger;

using Microsoft.Extensions.Logging;
using ILogger = Microsoft.Extensions.Logging.ILogger;

using Unity.Collections;

namespace _Absorber.Core.Services.Camera
{
    [ExcludeFromCoverage]
    [AbsLog]
    public abstract class CamHeightDataRequest : IDisposable
    {
        /// <summary>
        /// With domain reload disabled, the static Lazy survives between play sessions. Replacing
        /// it once its value exists makes the next access fetch a new logger.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void OnRuntimeInitializeOnLoadMethod()
        {
            if (_loggerLazy.IsValueCreated)
                _loggerLazy = new (ZLog.GetLogger<CamHeightDataRequest>);
        }
        
        static Lazy<ILogger> _loggerLazy = new (ZLog.GetLogger<CamHeightDataRequest>);
        static ILogger Logger => _loggerLazy.Value;

        public NativeArray<float> localDepthPoints;
        public NativeArray<Vector3> normalPoints;
        public RenderTexture workingTexture;
        public RenderTexture modelTexture;

        /// <summary>
        /// Raised by subclasses when a run finishes. CamHeightData uses it to record which frame
        /// the arrays describe.
        /// </summary>
        public System.Action OnRequestFinished;
        
        public abstract MapJobStruct HistoricalData { get; protected set; }
        public abstract MapFrameVars HistoricalFrame { get; protected set; }
        public abstract bool IsDone { get; }
        
        public abstract void RunRequest(MapJobStruct currentMapState, MapFrameVars currentFrame);   

        protected Matrix4x4 _worldToLocalMatrix = Matrix4x4.identity;
        protected Matrix4x4 _localToWorldMatrix = Matrix4x4.identity;
        public Matrix4x4 WorldToLocalMatrix => _worldToLocalMatrix;   
        public Matrix4x4 LocalToWorldMatrix => _localToWorldMatrix;
        
        protected float _camDist = 5.0f;
        public float CameraDistance => _camDist;
        public int Resolution => _resolution;
        
        protected int _resolution = 64;
        
        protected float _camSize = 1.5f;
        public float CameraSize => _camSize;
        protected float _aspect = 1f;
        public float AspectRatio => _aspect;
        protected float[] _mapSize = {1f, 1f};
        public float[] MapSize => _mapSize;
        
        public CamHeightDataRequest(RenderTexture targetTexture, int resolution)
        {
            _resolution = resolution;
            workingTexture  = targetTexture;
            // The model texture is the working texture until SetModelTexture replaces it.
            modelTexture = targetTexture;
            // Both arrays are Persistent, start zero-filled and live until Dispose.
            localDepthPoints = new NativeArray<float>(new float[_resolution * _resolution], Allocator.Persistent);
            normalPoints = new NativeArray<Vector3>(resolution * resolution, Allocator.Persistent, NativeArrayOptions.ClearMemory);
            // Published under a fixed global name. For the mock request this texture is null.
            Shader.SetGlobalTexture("_CamHeightData", workingTexture);
        }

        public void SetModelTexture(RenderTexture renderTex)
        {
            modelTexture = renderTex;
        }
        
        public virtual void Dispose()
        {
            try
            {
                // The IsCreated checks make a second Dispose do nothing.
                if(localDepthPoints.IsCreated)
                    localDepthPoints.Dispose();
                if(normalPoints.IsCreated)
                    normalPoints.Dispose();
            }
            catch (Exception ex)
            {
                // A failed dispose is logged, then retried after the last update of the next
                // frame.
                Logger.ZLogWarning($"{ex}");
                LateDispose().Forget();
                
            }
          
        }
        
        async UniTaskVoid LateDispose()
        {
            await UniTask.NextFrame(PlayerLoopTiming.LastTimeUpdate);
            if(localDepthPoints.IsCreated)
                localDepthPoints.Dispose();
            if(normalPoints.IsCreated)
                normalPoints.Dispose();
        }

        public virtual void SetupRequest(Matrix4x4 localToWorld, float focalLength, float[] mapDimention)
        {
            _localToWorldMatrix = localToWorld;
            _camDist = focalLength;
            // Keeps the caller's array reference rather than a copy. CamHeightData passes its
            // CameraDistance as focalLength.
            _mapSize = mapDimention;
        }
    }
}

/*
 * Keeps a depth camera that renders terrain height into a render texture, hands that texture to a
 * request object that turns it into CPU-side depth and normal arrays, and answers height, normal
 * and bounds queries about world positions through a CamHeightStruct. OnEnable builds the working
 * texture, the filter textures and either a shader-backed or a mock request. InitProviderCam then
 * binds a camera and sets IsSetup, which every query checks first. Each frame,
 * UpdateProviderSettings pushes the camera matrices and distance, and PerformRequestLateUpdate
 * starts a new request once the previous one is done. When a request finishes, its callback copies
 * the frame and map state it was run for into the backing struct.
 */
using System;
using _Absorber.Core.Maps.Jobs;
using _Absorber.Core.Singleton;
using _Absorber.Core.Testing;
using UnityEngine;
using Unity.Collections;
using UnityEngine.Experimental.Rendering;
using UnityEngine.TestTools;

namespace _Absorber.Core.Services.Camera
{
    public class CamHeightData : ScriptableObjectSingleton<CamHeightData>
    {
        #region Settings
        [SerializeField]
        private UnityEngine.Camera depthCam;

        [SerializeField]
        private RenderTexture templateTexture;
        /// <summary>
        /// Per-instance clone of templateTexture, or a new depth texture when there is no template.
        /// The camera renders into it and the request reads from it, and it is recreated on every
        /// InitProvider.
        /// </summary>
        [SerializeField]
        private RenderTexture workingTex;
        /// <summary>
        /// Low-resolution output of the FilterUp kernel, published globally as _DepthCamFiltered.
        /// _filterTexBuf is its bilinear input copy.
        /// </summary>
        private RenderTexture _filteredTexture;
        private RenderTexture _filterTexBuf;

        /// <summary>
        /// Kernel 0 support of this shader decides IsSupported, and a null shader makes
        /// InitProviderCam return without doing anything.
        /// </summary>
        [SerializeField]
        public ComputeShader shader;
        [SerializeField]
        private ComputeShader depthFilter;
        private Matrix4x4 _worldToLocalMatrix = Matrix4x4.identity;
        public Matrix4x4 LocalToWorldMatrix { get; private set; } = Matrix4x4.identity;
        bool _isInit = false;
        bool _isMock = false;
        const int DefaultTextureResolution = 512;
        const int DefaultTextureDepth = 16;
        
        /// <summary>
        /// Set by UpdateProviderSettings to the passed distance scaled by the world-to-local
        /// matrix's y scale.
        /// </summary>
        public float CameraDistance { get; private set; } = 5.0f;
        int _resolution = DefaultTextureResolution;
        public float CameraSize { get; private set; } = 1.5f;
        public float AspectRatio { get; private set; } = 1f;
        /// <summary>
        /// Map extent in x and z, rebuilt before each request from the aspect ratio, the camera
        /// size and the matrix scale.
        /// </summary>
        public float[] MapSize { get; private set; } = { 1f, 1f };

        private static readonly int DepthCamDistance = Shader.PropertyToID("_DepthCamDistance");
        private static readonly int CamWorldToLocal = Shader.PropertyToID("_CamWorldToLocal");
        private static readonly int CamLocalToWorld = Shader.PropertyToID("_CamLocalToWorld");
        private static readonly int DepthCamFiltered = Shader.PropertyToID("_DepthCamFiltered");
        private static readonly int DepthCamBelowMap = Shader.PropertyToID("_DepthCamBelowMap");

        public bool IsSetup { get; private set; }
        public bool SupportsNormal { get; private set; }

        private static readonly int ResolutionId = Shader.PropertyToID("Resolution");
        private static readonly int InputTexId = Shader.PropertyToID("Input");
        private static readonly int ResultTexId = Shader.PropertyToID("Result");
        public Matrix4x4 WorldToLocalMatrix => _worldToLocalMatrix;
        #endregion
        CamHeightDataRequest _request;
        CamHeightStruct _dataBacking;
        /// <summary>
        /// Prefers the request's resolution and falls back to _resolution only while no request
        /// exists.
        /// </summary>
        public int Resolution => _request?.Resolution ?? _resolution;
        public static bool IsSupported { get; private set; }
        public bool HasRequestData => _request?.localDepthPoints.IsCreated ?? false;
        #region ScriptableObject
        /// <summary>
        /// When true at init time, the mock request is used instead of the GPU path.
        /// </summary>
        public static bool ForceDisable { get; set; } = false;
        [ExcludeFromCoverage]
        public override void OnEnable()
        {
            base.OnEnable();
            InitProvider();
        }
        
        [ExcludeFromCoverage]
        protected override void OnBeforeSerialize()
        {
            base.OnBeforeSerialize();
            // Outside play mode, serialization tears down the provider and request, so IsSetup
            // stays false until the provider is initialized again.
            if(!Application.isPlaying)
                Dispose();
        }

        [ExcludeFromCoverage]
        protected override void OnAfterDeserialize()
        {
            base.OnAfterDeserialize();
        }
        #endregion

        #region CamHeightProvider
        void InitProvider()
        {
            // Re-entry disposes the previous request first, so its native arrays and compute
            // buffers are released before new ones are allocated.
            if (_isInit)
                Dispose();
            // Only destroys a texture this object created; the template asset itself is never
            // destroyed.
            if (workingTex != null && workingTex != templateTexture)
                DestroyImmediate(workingTex);
            if (templateTexture != null)
            {
                // The clone keeps the template's format but is resized to 512, the same resolution
                // that is passed to the request.
                workingTex = Instantiate(templateTexture);
                workingTex.width = DefaultTextureResolution;
                workingTex.height = DefaultTextureResolution;   
            }
            else
                workingTex = new RenderTexture(DefaultTextureResolution, DefaultTextureResolution,
                    DefaultTextureDepth)
                {
                    format = RenderTextureFormat.Depth,
                    filterMode = FilterMode.Point
                };
           
            workingTex.wrapMode = TextureWrapMode.Clamp;
            // IsSupported is static and only checks kernel 0. It does not decide between the mock
            // and the shader request.
            IsSupported = shader != null &&  shader.IsSupported(0);
            _resolution = DefaultTextureResolution;
            ConfigureDepthFilter();
            // Headless runs and ForceDisable get a mock request with zeroed depths, and _isMock
            // later skips the GPU filter pass.
            if (ForceDisable || PlatformUtils.IsRunningHeadless)
            {
                _request = new CamHeightDataMockRequest(_resolution);
                _isMock = true;
            }
            else
                _request = new CamHeightDataShaderRequest(workingTex, shader, _resolution);
            // The backing struct is given the arrays of the request just created, so this step has
            // to be repeated whenever the request is replaced.
            _dataBacking.LoadNativeArrays(_request.localDepthPoints,
                _request.normalPoints
            );
            // Runs after each finished request and records the map state and frame that the depth
            // data belongs to.
            _request.OnRequestFinished += () =>
            {
                _dataBacking.LoadHistoricalFrame(_request.HistoricalFrame);
                _dataBacking.LoadHistoricalData(_request.HistoricalData);
            };
            _isInit = true;
        }

        public void InitProviderCam(UnityEngine.Camera cam, MapJobStruct mapState)
        {
            // Returns without setting IsSetup, so every query keeps returning its not-set-up
            // default.
            if (shader == null || cam == null)
            {
                return;
            }
            // Rebuilds the textures and the request even if OnEnable already did, then binds the
            // camera to the new workingTex.
            InitProvider();
            depthCam = cam;
            depthCam.targetTexture = workingTex;
            CameraSize = depthCam.orthographicSize;
            
            
            IsSetup = true;
            // Normals only come from the shader request. With the mock, WorldPosToNormal returns
            // negative infinity.
            SupportsNormal = _request is CamHeightDataShaderRequest;
            // Starts the first request right away instead of waiting for the next late update.
            PerformRequestLateUpdate(mapState);
        }
        public void SetModelTexture(RenderTexture texture)
        {
            // Requires a request, which InitProvider creates.
            _request.SetModelTexture(texture);
        }
        
        [ExcludeFromCoverage]
        public override void OnDisable()
        {
            base.OnDisable();
            Dispose();
        }

        /// <summary>
        /// Clears the camera state and releases the request's native arrays and buffers. The
        /// request object itself is kept, so HasRequestData reports false afterwards.
        /// </summary>
        public void Dispose()
        {
            DisposeProvider();
            _request?.Dispose();
        }

        private void DisposeProvider()
        {
            _worldToLocalMatrix = Matrix4x4.identity;
            LocalToWorldMatrix = Matrix4x4.identity;
            depthCam = null;
            IsSetup = false;
            _isInit = false;
        }

        [ExcludeFromCoverage]
        public void ResetProviderData()
        {
            // Full teardown and rebuild. IsSetup stays false until InitProviderCam binds a camera
            // again.
            Dispose();
            InitProvider();
        }

        public void UpdateProviderSettings(Matrix4x4 worldMatrix, Matrix4x4 localMatrix, float camDist, float camSize)
        {
            // These globals are visible to every shader, and _DepthCamBelowMap is always written
            // as 1 here.
            Shader.SetGlobalMatrix(CamWorldToLocal, worldMatrix);
            Shader.SetGlobalMatrix(CamLocalToWorld, localMatrix);
            Shader.SetGlobalFloat(DepthCamDistance, camDist);
            Shader.SetGlobalFloat(DepthCamBelowMap, 1f);
            _worldToLocalMatrix = worldMatrix;
            LocalToWorldMatrix = localMatrix;
            // Example: camDist 5 with a world-to-local y scale of 0.5 gives a CameraDistance of
            // 2.5.
            if (CameraDistance != camDist * _worldToLocalMatrix.lossyScale.y)
            {
                CameraDistance = camDist * _worldToLocalMatrix.lossyScale.y;
            }
            CameraSize = camSize;
            // Uses Resolution, so the backing struct gets the request's resolution whenever a
            // request exists.
            _dataBacking.LoadCameraData(worldMatrix, localMatrix, Resolution, camSize, CameraDistance, AspectRatio, MapSize);
        }
        #endregion

        #region GetHeightProvider

        public Vector3 WorldPosToAltPos(Vector3 worldPos)
        {
            // The unset state is signalled by negative infinity rather than by an exception, so
            // callers have to check for it.
            if (!IsSetup)
                return Vector3.negativeInfinity;
            return _dataBacking.WorldPosToAltPos(worldPos);
        }
        
        public Vector3 WorldPosToNormal(Vector3 worldPos)
        {
            if (!IsSetup || !SupportsNormal)
                return Vector3.negativeInfinity;
            return _dataBacking.WorldPosToNormal(worldPos);
        }
        
        public bool IsPositionInBox(Vector3 worldPos)
        {
            if (!IsSetup)
                return false;
            return _dataBacking.IsPositionInBox(worldPos);
        }

        public bool IsAboveGround(Vector3 worldPos)
        {
            // Before setup, every position counts as above ground.
            if (!IsSetup)
                return true;
            return _dataBacking.IsAboveGround(worldPos);
        }

        public Vector3 GetMidpointInWorldY()
        {
            if (!IsSetup)
                return Vector3.zero;
            return _dataBacking.GetMidpointInWorldY();
        }

        public CamHeightStruct GetJobData()
        {
            return _dataBacking;
        }

        public NativeArray<float> GetDepthArrPointer()
        {
            // Hands out the request's own array, which shares its memory rather than copying it.
            // When there is no array, a new empty TempJob array is allocated instead.
            if (_request == null || !_request.localDepthPoints.IsCreated)
                return new NativeArray<float>(Array.Empty<float>(), Allocator.TempJob);
            return _request.localDepthPoints;
        }
        
        public NativeArray<Vector3> GetNormalArrPointer()
        {
            if (_request == null || !_request.normalPoints.IsCreated)
                return new NativeArray<Vector3>(Array.Empty<Vector3>(), Allocator.TempJob);
            return _request.normalPoints;
        }
        #endregion
        

        protected override void CleanObject()
        {
            Dispose();
        }

        /// <summary>
        /// Example: filterFactor 3 gives f = 8 and d = 512 / 8 = 64. A factor of 7 gives 4, which
        /// is raised to the minimum of 8.
        /// </summary>
        public void ConfigureDepthFilter(byte filterFactor = 3)
        {
            int f = IntPow(2, filterFactor);
            int d = DefaultTextureResolution / f;
            if (d < 8) d = 8;
            // Both textures are always created together, so they are destroyed together.
            if (this._filteredTexture != null)
            {
                DestroyImmediate(_filteredTexture);
                DestroyImmediate(_filterTexBuf);
            }
            // Random write lets the compute kernel write into this texture. The global binding
            // below is then moved to the new texture.
            this._filteredTexture = new RenderTexture(d, d, GraphicsFormat.R16_UNorm, GraphicsFormat.None)
            {
                enableRandomWrite = true,
                filterMode = FilterMode.Point,
                wrapMode = TextureWrapMode.Mirror
            };
            // Built from the filtered texture's descriptor, so it has the same size, but it uses
            // bilinear filtering when read as the kernel input.
            this._filterTexBuf = new RenderTexture(this._filteredTexture) { filterMode = FilterMode.Bilinear };
            Shader.SetGlobalTexture(DepthCamFiltered, _filteredTexture);
        }

        /// <summary>
        /// Exponentiation by squaring. For IntPow(2, 3), the first pass sets result to 2 and x to
        /// 4, the second sets result to 8, and the loop stops when pow reaches 0.
        /// </summary>
        static int IntPow(int x, int pow)
        {
            int result = 1;
            while (pow != 0)
            {
                if ((pow & 1) == 1)
                    result *= x;
                x *= x;
                pow >>= 1;
            }
            return result;
        }

        public void PerformRequestLateUpdate(MapJobStruct mapState)
        {
            try
            {
                // Skips while the previous readback is pending, the arrays are gone or no camera
                // is bound, so at most one request is in flight.
                if (!_request.IsDone || !_request.localDepthPoints.IsCreated || !IsSetup || depthCam == null)
                    return;
                AspectRatio = depthCam.aspect;
                // Example: aspect 1.5, CameraSize 1.5 and unit scale give MapSize {2.25, 1.5}.
                MapSize = new float[]
                {
                    AspectRatio * CameraSize * _worldToLocalMatrix.lossyScale.x,
                    CameraSize * _worldToLocalMatrix.lossyScale.z
                };

                _request.SetupRequest(LocalToWorldMatrix, CameraDistance, MapSize);
                _request.RunRequest(mapState, _dataBacking.GetCurrentFrame());
                // The mock has no rendered texture to filter.
                if (_isMock) return;
                // Downsamples the working depth into the small buffer texture, which FilterUp
                // reads before writing into _filteredTexture.
                Graphics.Blit(workingTex, _filterTexBuf);
                int kernel = depthFilter.FindKernel("FilterUp");
                int res = this._filteredTexture.width;
                depthFilter.SetInt(ResolutionId, res);
                depthFilter.SetTexture(kernel, InputTexId, _filterTexBuf);
                depthFilter.SetTexture(kernel, ResultTexId, _filteredTexture);
                // The group count per axis is the texture width divided by 8: 8 by 8 groups for
                // the default 64-wide texture.
                depthFilter.Dispatch(kernel, res / 8, res / 8, 1);
            }
            catch (NullReferenceException)
            {
                // A null reference anywhere in the update triggers a full rebuild. IsSetup then
                // stays false until InitProviderCam runs again.
                ResetProviderData();
            }
        }
    }
}

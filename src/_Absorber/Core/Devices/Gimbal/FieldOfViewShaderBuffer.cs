/*
 * Collects up to ten depth cameras, each with a depth texture and seen and hidden colours. Each
 * frame after late update it copies every texture into one slice of a shared 2D texture array and
 * publishes each camera's view-projection matrix, far plane and colours as global shader values.
 * Registering into an empty list restarts that loop through ResetBufferUpdates, which cancels the
 * old loop and builds a fresh array texture. Four parallel lists share one index per camera. One
 * registered camera may be chosen as the floor video source, and its slice index is published too;
 * destroyed cameras or textures are pruned each frame.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Cysharp.Threading.Tasks;
using Microsoft.Extensions.Logging;
using UnityEngine;
using ILogger = Microsoft.Extensions.Logging.ILogger;

using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.Singleton;

namespace _Absorber.Core.Devices.Gimbal
{
    [AbsLog("")]
    public class FieldOfViewShaderBuffer : ScriptableObjectSingleton<FieldOfViewShaderBuffer>
    {
        /// <summary>
        /// Property ids are looked up once; the strings must match the global property names the
        /// shaders read.
        /// </summary>
        private static readonly int DepthCameraMatrixId = Shader.PropertyToID("_FoVCamMatrixArr");
        private static readonly int DepthCameraRenderTextureId = Shader.PropertyToID("_FoV3DRendTex");
        private static readonly int DepthCameraFarPlaneArrayId = Shader.PropertyToID("_FoVFarPlaneArr");
        private static readonly int DepthCameraBufferLengthId = Shader.PropertyToID("_FoVBufLen");
        private static readonly int DepthCameraSeenColorBuffId = Shader.PropertyToID("_FoVSeenColorBuf");
        private static readonly int DepthCameraHiddenColorBuffId = Shader.PropertyToID("_FoVHiddenColorBuf");
        private static readonly int HasFoVId = Shader.PropertyToID("_HasFoV");
        private static readonly int UseVideoId = Shader.PropertyToID("_UseVideo");
        private static readonly int VideoTextureIndexId = Shader.PropertyToID("_VideoIndex");

        /// <summary>
        /// Entry i of this list and the three lists below all describe the same camera, so every
        /// insert or removal must touch all four at the same index.
        /// </summary>
        private readonly List<Camera> _depthCameras = new List<Camera>();
        private readonly List<RenderTexture> _cameraTexture = new List<RenderTexture>();

        private readonly List<Vector4> _hiddenColors = new List<Vector4>();
        private readonly List<Vector4> _shownColors = new List<Vector4>();

        /// <summary>
        /// A 2D texture array with one single-channel float slice per possible camera, rebuilt on
        /// every reset.
        /// </summary>
        private RenderTexture _compositeTexture;
        /// <summary>
        /// Cancelling this ends the current per-frame loop. It is replaced by a fresh source on
        /// each reset.
        /// </summary>
        private CancellationTokenSource _cts = new CancellationTokenSource();
        /// <summary>
        /// A hidden host object; destroying it also ends the loop through its destroy-bound token.
        /// </summary>
        private CoroutineRunner _coroutineRunner;

        /// <summary>
        /// Each slice of the composite texture is 512 by 512. The camera cap also sizes the fixed
        /// upload arrays.
        /// </summary>
        public const int TextureResolution = 512;
        public const int MaxDepthCameras = 10;


        // Ideally calculate once
        private readonly Matrix4x4[] _depthCamMatrix = new Matrix4x4[MaxDepthCameras];
        /// <summary>
        /// These arrays are reused every frame and sent whole, so slots past the current camera
        /// count keep values from earlier frames.
        /// </summary>
        private readonly float[] _depthCamFar = new float[MaxDepthCameras];

        private readonly Vector4[] _shownColorBuf = new Vector4[MaxDepthCameras];
        private readonly Vector4[] _hiddenColorBuf = new Vector4[MaxDepthCameras];
        /// <summary>
        /// The floor video camera, or null. Its list index is looked up again each time the floor
        /// state is published.
        /// </summary>
        private Camera _floorRenderCam;

        /// <summary>
        /// Releases the composite texture, destroys the runner and cancels the token, which ends a
        /// loop still waiting on its yield.
        /// </summary>
        private void OnDestroy()
        {
            _depthCameras.Clear();
            _cameraTexture.Clear();

            if (_compositeTexture != null && _compositeTexture.IsCreated())
            {
                _compositeTexture.Release();
            }

            if (_coroutineRunner != null)
            {
                Destroy(_coroutineRunner.gameObject);
            }

            _cts.Cancel();
        }

        /// <summary>
        /// Stops the running loop, destroys its runner and starts a new loop. On the first call the
        /// runner is null, and the resulting exception is swallowed by the empty catch.
        /// </summary>
        public void ResetBufferUpdates()
        {
            _cts.Cancel();

            try
            {
                DestroyImmediate(_coroutineRunner.gameObject);
                DestroyImmediate(_coroutineRunner);
            }
            catch
            {
                // ignored
            }
            // Clearing the field makes the new loop create its own runner. A new token is needed
            // because a cancelled source cannot be reused.
            _coroutineRunner = null;
            _cts = new CancellationTokenSource();
            // This runs after the new source is assigned, so the new loop watches the live token
            // and not the cancelled one.
            CoreUpdateLogic(_cts.Token);
        }

        public void RegisterCamera(Camera depthCam, RenderTexture target)
        {
            // Defaults to red for seen areas and clear for hidden ones.
            RegisterCamera(depthCam, target, Color.red, Color.clear);
        }

        public void RegisterCamera(Camera depthCam, RenderTexture target, Color seenColor, Color hiddenColor)
        {
            // The first camera into an empty list restarts the loop and rebuilds the composite
            // texture. This happens before the capacity check.
            if (_depthCameras.Count == 0)
            {
                ResetBufferUpdates();
            }

            // An eleventh camera is dropped with a warning, and nothing is added to any list.
            if(_depthCameras.Count >= MaxDepthCameras)
            {
                Logger.Warning(this, "Hit maximum buffer size for FOV tools!");
                return;
            }

            // Registering the same camera twice adds two entries. Later lookups by IndexOf reach
            // only the first one.
            Shader.SetGlobalInt(HasFoVId, 1);
            _depthCameras.Add(depthCam);
            _cameraTexture.Add(target);
            _hiddenColors.Add(hiddenColor);
            _shownColors.Add(seenColor);
        }

        public void WithdrawCamera(Camera depthCam)
        {
            // Withdrawing a camera that is not registered does nothing.
            var index = _depthCameras.IndexOf(depthCam);
            if (index < 0)
            {
                return;
            }

            _depthCameras.RemoveAt(index);
            _cameraTexture.RemoveAt(index);
            _hiddenColors.RemoveAt(index);
            _shownColors.RemoveAt(index);


            // Removing the floor camera turns the floor video off. _floorRenderCam stays set, so
            // the video comes back when the camera registers again.
            if (_depthCameras.Count == 0)
            {
                if (_floorRenderCam == depthCam)
                {
                    UpdateFloorTexture();
                }

                Shader.SetGlobalInt(HasFoVId, 0);
            }
            else
            {
                // Removal shifts later indices down, so the video index sent to the shader must be
                // recomputed; this covers a removed floor camera too.
                UpdateFloorTexture();
            }
        }

        /// <summary>
        /// New colours reach the shader on the next frame's upload; unknown cameras are ignored.
        /// </summary>
        public void UpdateCameraColor(Camera depthCam, Color seenColor, Color hiddenColor)
        {
            var index = _depthCameras.IndexOf(depthCam);
            if (index < 0)
            {
                return;
            }

            _hiddenColors[index] = hiddenColor;
            _shownColors[index] = seenColor;
        }

        /// <summary>
        /// Only a registered camera can become the floor source; any other camera is ignored and
        /// the previous choice stays.
        /// </summary>
        public void SetCameraToFloorRenderer(Camera depthCam)
        {
            var index = _depthCameras.IndexOf(depthCam);
            if (index < 0)
            {
                return;
            }

            _floorRenderCam = depthCam;
            UpdateFloorTexture();
        }

        /// <summary>
        /// Clears only when the given camera is the current floor source.
        /// </summary>
        public void ClearCameraFromFloorRenderer(Camera depthCam)
        {
            if (_floorRenderCam != depthCam)
            {
                return;
            }

            _floorRenderCam = null;
            UpdateFloorTexture();
        }

        public bool IsCurrentFloorRenderer(Camera depthCam)
        {
            // This is a reference comparison, so passing null returns true when no floor camera is
            // set.
            return _floorRenderCam == depthCam;
        }


        /// <summary>
        /// Builds a 512 by 512 array of ten 32-bit float slices with no depth-stencil buffer, then
        /// starts the loop without awaiting it.
        /// </summary>
        private void CoreUpdateLogic(CancellationToken token)
        {
            if (_compositeTexture != null)
            {
                if (_compositeTexture.IsCreated())
                {
                    _compositeTexture.Release();
                }
            }

            _compositeTexture = new RenderTexture(TextureResolution, TextureResolution, 32)
            {
                dimension = UnityEngine.Rendering.TextureDimension.Tex2DArray,
                autoGenerateMips = false,
                graphicsFormat = UnityEngine.Experimental.Rendering.GraphicsFormat.R32_SFloat,
                depthStencilFormat = UnityEngine.Experimental.Rendering.GraphicsFormat.None,
                volumeDepth = MaxDepthCameras,
                wrapMode = TextureWrapMode.Mirror
            };

            PlaymodeLogic(token).Forget();
        }

        /// <summary>
        /// Yields until PostLateUpdate each frame, then uploads. The linked token stops the loop
        /// when either the reset source is cancelled or the runner object is destroyed.
        /// </summary>
        private async UniTaskVoid PlaymodeLogic(CancellationToken token)
        {

            // After a reset the runner is null, so each new loop makes its own hidden host.
            if (_coroutineRunner == null)
            {
                var go = new GameObject
                {
                    hideFlags = HideFlags.HideInHierarchy,
                    name = "ShaderBufferCoroutineRunner"
                };

                _coroutineRunner = go.AddComponent<CoroutineRunner>();
            }
            
            var mixedSource = CancellationTokenSource.CreateLinkedTokenSource(token, _coroutineRunner.GetCancellationTokenOnDestroy());
            token = mixedSource.Token;

            while (!token.IsCancellationRequested)
            {
                await UniTask.Yield(PlayerLoopTiming.PostLateUpdate, token);
                if (token.IsCancellationRequested)
                {
                    Logger.Information(this, "Breaking render logic on cancel");
                    break;
                }

                UpdateRenderTextures();
            }

            if (!token.IsCancellationRequested)
            {
                mixedSource.Cancel();
            }
        }

        private void UpdateRenderTextures()
        {
            // Pruning runs first, so every index used below refers to a live camera and texture.
            // With three cameras left, slices 0 to 2 are written and the buffer length is 3.
            PruneLists();
            Shader.SetGlobalFloat(DepthCameraBufferLengthId, _cameraTexture.Count);

            for (var i = 0; i < _cameraTexture.Count; i++)
            {
                // Copies source slice 0 of the camera's texture into slice i of the composite
                // array.
                Graphics.Blit(_cameraTexture[i], _compositeTexture, 0, i);

                var depthCam = _depthCameras[i];
                
                // Projection times world-to-camera maps world positions into this camera's clip
                // space.
                _depthCamMatrix[i] = depthCam.projectionMatrix * depthCam.worldToCameraMatrix;
                _depthCamFar[i] = depthCam.farClipPlane;
                _shownColorBuf[i] = _shownColors[i];
                _hiddenColorBuf[i] = _hiddenColors[i];
            }

            Shader.SetGlobalMatrixArray(DepthCameraMatrixId, _depthCamMatrix);
            Shader.SetGlobalFloatArray(DepthCameraFarPlaneArrayId, _depthCamFar);
            Shader.SetGlobalVectorArray(DepthCameraSeenColorBuffId, _shownColorBuf);
            Shader.SetGlobalVectorArray(DepthCameraHiddenColorBuffId, _hiddenColorBuf);
            
            Shader.SetGlobalTexture(DepthCameraRenderTextureId, _compositeTexture);
        }

        /// <summary>
        /// Publishes whether floor video is on and, if it is, the floor camera's current list
        /// index, which equals its slice in the composite texture.
        /// </summary>
        private void UpdateFloorTexture()
        {
            if (_floorRenderCam == null)
            {
                Shader.SetGlobalInt(UseVideoId, 0);
                return;
            }

            var index = _depthCameras.IndexOf(_floorRenderCam);
            // A floor camera no longer in the list turns the floor video off until it registers
            // again.
            if (index < 0)
            {
                Shader.SetGlobalInt(UseVideoId, 0);
                return;
            }
            Shader.SetGlobalInt(UseVideoId, 1);
            Shader.SetGlobalInt(VideoTextureIndexId, index);
        }

        /// <summary>
        /// Drops entries whose camera or texture has been destroyed, since Unity's == null is true
        /// for destroyed objects. Removal goes from the highest index down so earlier indices stay
        /// valid: marks at 1 and 3 remove 3 first, then 1.
        /// </summary>
        private void PruneLists()
        {
            List<int> indexesToRemove = new List<int>();
            for (var i = 0; i < _cameraTexture.Count; i++)
            {
                if (_cameraTexture[i] == null || _depthCameras[i] == null)
                {
                    indexesToRemove.Add(i);
                }
            }

            for (var i = indexesToRemove.Count - 1; i >= 0; i--)
            {
                var removeIndex = indexesToRemove[i];
                _cameraTexture.RemoveAt(removeIndex);
                _depthCameras.RemoveAt(removeIndex);
                _hiddenColors.RemoveAt(removeIndex);
                _shownColors.RemoveAt(removeIndex);
            }

            // With no cameras left, both the field-of-view flag and the floor video flag are
            // switched off. Otherwise the floor index is republished because removals may have
            // shifted it.
            if(_depthCameras.Count == 0)
            {
                Shader.SetGlobalInt(HasFoVId, 0);
                Shader.SetGlobalInt(UseVideoId, 0);
            }
            else
            {
                UpdateFloorTexture();
            }
        }

        #region Logger
        private static ILogger Logger => _loggerLazy.Value;

        private static Lazy<ILogger> _loggerLazy = new Lazy<ILogger>(() => ZLog.GetLogger<FieldOfViewShaderBuffer>());

        /// <summary>
        /// Runs when play mode starts and replaces a logger built in an earlier session, since
        /// static fields can persist between sessions.
        /// </summary>
        [UnityEngine.RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void OnRuntimeInitializeOnLoadMethod()
        {
            if(_loggerLazy.IsValueCreated)
            {
                _loggerLazy = new Lazy<ILogger>(() => ZLog.GetLogger<FieldOfViewShaderBuffer>());
            }
        }
        #endregion
        /// <summary>
        /// An empty component whose only role is to carry the destroy-bound cancellation token.
        /// </summary>
        private class CoroutineRunner : MonoBehaviour
        { }
    }
}

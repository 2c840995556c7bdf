/*
 * Produces a field-of-view texture for one depth camera and hands it to the shared
 * FieldOfViewShaderBuffer. OnEnable validates the references, allocates a 512×512 float working
 * texture and registers the camera with its seen and hidden colors. OnDisable withdraws the camera
 * and frees the texture. Each Update, or a DoRender call, queues a pass that waits for
 * LastPreLateUpdate, scales the clip planes, renders the camera manually and runs the compute
 * kernel. Throttled mode allows one render per 100 ms. Two signal subscriptions let the provider
 * whose owner matches the signalled locatable take or release the global floor renderer.
 */
using System;
using _Absorber.Core.Devices.Gimbal;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.Maps.Locatable;
using _Absorber.Core.Services.Camera;
using _Absorber.Core.Singleton;
using _Absorber.Core.Testing;
using Cysharp.Threading.Tasks;
using Doozy.Runtime.Signals;
using Microsoft.Extensions.Logging;
using ILogger = Microsoft.Extensions.Logging.ILogger;
using Plugins.Doozy.Runtime.SignalUtility;
using UnityEngine;
using UnityEngine.Experimental.Rendering;

namespace _Absorber.Infrastructure.Devices.Gimbal
{
    /// <summary>
    /// ExecuteAlways runs OnEnable and Update in edit mode too, which is why OnDisable falls back
    /// to DestroyImmediate.
    /// </summary>
    [ExecuteAlways]
    public class FoVCamDataProvider : MonoBehaviour
    {
        [SerializeField]
        private Camera depthCam;
        [SerializeField]
        private RenderTexture depthCamTarget;
        [SerializeField]
        private ComputeShader depthShader;
        [SerializeField]
        private Color seenColor = Color.red;
        [SerializeField]
        private Color hiddenColor = Color.clear;
        /// <summary>
        /// These are unscaled distances. QueueRender multiplies them by the lossy x scale, so 5000
        /// at scale 0.01 gives a far plane of 50.
        /// </summary>
        public float maxDistRealWorld = 5_000f;
        public float minDistRealWorld = 2f;

        /// <summary>
        /// When false, Update-driven passes only refresh the clip planes and never render. DoRender
        /// always passes true.
        /// </summary>
        public bool useUpdate;
        /// <summary>
        /// Either fastUpdate or IsDevice bypasses the 100 ms render cooldown.
        /// </summary>
        public bool fastUpdate;
        public bool IsDevice { get; set; }

        private static readonly int ResolutionId = Shader.PropertyToID("Resolution");
        private static readonly int InputTexId = Shader.PropertyToID("Input");
        private static readonly int ResultTexId = Shader.PropertyToID("Result");

        private RenderTexture _workingTexture;
        /// <summary>
        /// Only a fully successful OnEnable sets this to true. A false value makes Update and
        /// QueueRender do nothing.
        /// </summary>
        private bool _isValid = false;
        /// <summary>
        /// This tracks whether the last pass found the transform above ground.
        /// </summary>
        private bool _isActive = false;
        private bool _onCooldown;

        private SignalProcessor<StreamId.MapLocatables, IMapLocatable> _playSignalProcessor;
        private SignalProcessor<StreamId.MapLocatables, IMapLocatable> _pauseSignalProcessor;
        private IMapLocatable _owner = null;

        /// <summary>
        /// The logger is built on first use. The SubsystemRegistration hook replaces it at play
        /// start, so a logger held in a static from an earlier play session is not reused.
        /// </summary>
        private static Lazy<ILogger> _loggerLazy = new(() => ZLog.GetLogger<FoVCamDataProvider>());
        private static ILogger Logger => _loggerLazy.Value;

        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void OnRuntimeInitializeOnLoadMethod()
        {
            if (_loggerLazy.IsValueCreated)
            {
                _loggerLazy = new(() => ZLog.GetLogger<FoVCamDataProvider>());
            }
        }

        private void Awake()
        {
            // The subscriptions are made in Awake rather than OnEnable, so they persist while the
            // component is disabled.
            _playSignalProcessor = new(StreamId.MapLocatables.SignalSetFloorCamera);
            _playSignalProcessor.DataReceived += OnSetFloorCamera;
            _pauseSignalProcessor = new(StreamId.MapLocatables.SignalResetFloorCamera);
            _pauseSignalProcessor.DataReceived += OnPauseStream;
        }

        public void OnEnable()
        {
            // Turning off enabled stops Update from being called until something re-enables the
            // component.
            if (depthCam == null || depthShader == null || depthCamTarget == null)
            {
                _isValid = false;
                enabled = false;
                return;
            }

            if (PlatformUtils.IsRunningHeadless)
            {
                _isValid = false;
                enabled = false;
                return;
            }

            // A non-power-of-two or non-square target is rejected here. A square target other than
            // 512, such as 1024, passes this check but fails the size check in QueueRender.
            if (depthCamTarget.width != depthCamTarget.height || !depthCamTarget.isPowerOfTwo)
            {
                Logger.Warning(this, "Target depth texture must be square and be a power of 2");
                _isValid = false;
                enabled = false;
                return;
            }

            // Point filtering keeps depth texels from being blended together when they are
            // sampled.
            depthCamTarget.filterMode = FilterMode.Point;
            depthCamTarget.wrapMode = TextureWrapMode.Mirror;

            _isValid = true;
            _isActive = true;
            // Disabling the camera stops Unity's automatic rendering. It then renders only through
            // the explicit Render call in QueueRender.
            depthCam.enabled = false;
            depthCam.depthTextureMode = DepthTextureMode.Depth;
            depthCam.targetTexture = depthCamTarget;
            const int texSize = 512;
            // The texture has one 32-bit float channel and no depth buffer. enableRandomWrite lets
            // the compute shader write to it as the Result texture.
            _workingTexture = new(texSize, texSize, GraphicsFormat.R32_SFloat, GraphicsFormat.None)
            {
                enableRandomWrite = true,
                filterMode = FilterMode.Point,
                wrapMode = TextureWrapMode.Mirror,
            };
            _workingTexture.Create();

            // If the buffer instance does not exist yet, this camera stays unregistered until the
            // next OnEnable.
            if (FieldOfViewShaderBuffer.Instance != null)
            {
                FieldOfViewShaderBuffer.Instance.RegisterCamera(depthCam, _workingTexture, seenColor, hiddenColor);
            }
            // The owner comes from the parent hierarchy on each enable. This replaces any value an
            // earlier SetOwner call stored.
            _owner = GetComponentInParent<IMapLocatable>();
        }

        public void OnDisable()
        {
            _isValid = false;
            _isActive = false;
            if (FieldOfViewShaderBuffer.Instance != null)
            {
                FieldOfViewShaderBuffer.Instance.WithdrawCamera(depthCam);
            }

            // Destroy is used in play mode; edit mode needs DestroyImmediate.
            if (_workingTexture == null) return;
            if (Application.isPlaying) Destroy(_workingTexture);
            else DestroyImmediate(_workingTexture);
        }

        public void Update()
        {
            if (!_isValid) return;
            // The pass is fire-and-forget, so a new one can start every frame while earlier ones
            // are still waiting.
            QueueRender(useUpdate).Forget();
        }

        public void DoRender()
        {
            QueueRender(true).Forget();
        }

        public void SetOwner(IMapLocatable owner)
        {
            _owner = owner;
        }

        private async UniTaskVoid QueueRender(bool updateCam)
        {
            if (!_isValid) return;
            // Below ground the pass is skipped and the provider is marked inactive. It becomes
            // active again on the first pass that finds it above ground.
            if (!CamHeightData.Instance.IsAboveGround(transform.position))
            {
                if (!_isActive) return;
                _isActive = false;
                return;
            }

            if (!_isActive)
            {
                _isActive = true;
            }

            // The working texture has a fixed size of 512, so any target of another size ends
            // here.
            if (_workingTexture.width != depthCamTarget.width || _workingTexture.height != depthCamTarget.height)
            {
                Logger.Error(this, "FOV Target texture changed! Disabling component.");
                enabled = false;
                return;
            }

            // Waiting until LastPreLateUpdate lets the render see this frame's transforms. The
            // destroy token keeps a destroyed component from continuing.
            await UniTask.Yield(PlayerLoopTiming.LastPreLateUpdate, destroyCancellationToken);
            if (destroyCancellationToken.IsCancellationRequested) return;
            var scaling = transform.lossyScale.x;
            depthCam.farClipPlane = maxDistRealWorld * scaling;
            depthCam.nearClipPlane = minDistRealWorld * scaling;

            // The clip planes are already updated at this point, even when no render follows.
            if (!updateCam) return;
            if (!fastUpdate && !IsDevice && _onCooldown) return;
            depthCam.Render();

            int kernelRunId = depthShader.FindKernel("CSMain");
            int textureResolution = _workingTexture.width;
            depthShader.SetInt(ResolutionId, textureResolution);
            depthShader.SetTexture(kernelRunId, InputTexId, depthCamTarget);
            depthShader.SetTexture(kernelRunId, ResultTexId, _workingTexture);
            // Thread groups cover the texture in blocks of 8, so a resolution of 512 dispatches 64
            // × 64 groups.
            depthShader.Dispatch(kernelRunId, textureResolution / 8, textureResolution / 8, 1);
            
            // The cooldown starts only in throttled mode and only when none is already running.
            if (_onCooldown == false && !IsDevice && !fastUpdate)
            {
                _onCooldown = true;
                Cooldown().Forget();
            }
        }

        private async UniTaskVoid Cooldown()
        {
            await UniTask.Delay(100);
            _onCooldown = false;
        }

        public void SetFastUpdate(bool fastUpdateStatus)
        {
            this.fastUpdate = fastUpdateStatus;
        }

        /// <summary>
        /// The stored colors are also the ones OnEnable uses when it registers the camera again.
        /// </summary>
        public void UpdateColors(Color seen, Color hidden)
        {
            this.seenColor = seen;
            this.hiddenColor = hidden;

            if (FieldOfViewShaderBuffer.Instance != null)
            {
                FieldOfViewShaderBuffer.Instance.UpdateCameraColor(depthCam, seenColor, hiddenColor);
            }
        }

        private void OnSetFloorCamera(IMapLocatable locatable)
        {
            // Every provider receiving the signal first clears itself, so only the one whose owner
            // matches the locatable ends up as the floor renderer.
            ClearFloorRenderer();
            if (_owner == null || _owner != locatable) return;
            SetFloorRenderer();
        }

        public void SetFloorRenderer()
        {
            Logger.Debug(this, "Setting global floor renderer");
            if (FieldOfViewShaderBuffer.Instance != null)
            {
                FieldOfViewShaderBuffer.Instance.SetCameraToFloorRenderer(depthCam);
            }
        }

        private void OnPauseStream(IMapLocatable locatable)
        {
            // Reset signals for other owners are ignored.
            if (_owner == null || _owner != locatable) return;
            ClearFloorRenderer();
        }

        public void ClearFloorRenderer()
        {
            Logger.Debug(this, "Clearing this camera from global floor renderer");
            if (FieldOfViewShaderBuffer.Instance != null)
            {
                FieldOfViewShaderBuffer.Instance.ClearCameraFromFloorRenderer(depthCam);
            }
        }
    }
}

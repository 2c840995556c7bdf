/*
 * Draws a depth-measuring tape between two transforms. A child orthographic camera renders into a
 * 1x1 depth texture, which a child mesh renderer's material reads through a property block.
 * OnEnable runs Init, which resets earlier state, builds the texture and block, disables the
 * camera and starts a poll that shows the renderer once setup is complete; OnDisable runs Cleanup.
 * Each Update fits the camera to the renderer's world scale, pushes the wrap amount, and turns and
 * stretches the object to span from tapeEnd to tapeStart. It also runs in edit mode and skips
 * setup on headless builds.
 */
using System;
using System.Threading;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.Testing;
using Cysharp.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.Rendering;
using ILogger = Microsoft.Extensions.Logging.ILogger;

namespace _Absorber.Infrastructure.Visual
{
    [ExecuteAlways, AbsLog]
    public partial class DepthMeasuringLine : SerializedMonoBehaviour
    {
        public Transform tapeStart = null;
        public Transform tapeEnd = null;
        [SerializeField] private Material materialTemplate = null;
        [SerializeField] private Color defaultColor;
        [SerializeField] private Color ownershipColor;

        private static System.Lazy<ILogger> _loggerLazy = new(() =>
            ZLog.GetLogger<DepthMeasuringLine>());

        /// <summary>
        /// The template and the property block share these names; Init rejects a template that
        /// lacks DTEX_NAME.
        /// </summary>
        private static readonly string DTEX_NAME = "_DepthTexture";
        private static readonly string MWRAP_NAME = "_WrapAmount";

        private static readonly int MAINCOLOR_ID = Shader.PropertyToID("_Color");

        /// <summary>
        /// Only IsMatValid sets this, so it stays false when no template is assigned, and IsValid
        /// then fails.
        /// </summary>
        bool _validMaterial = false;
        MaterialPropertyBlock _properties = null;
        Camera _camera = null;
        Renderer _targetRenderer = null;
        RenderTexture _depthTexture = null;
        CancellationTokenSource cts = null;
 
        private const float NEAR_PLANE = 0;
        private const float FAR_PLANE = 1;
        private static RenderTextureDescriptor _depthDesc;

        [Range(0.01f, 999f)]
        public float lineScaleMultiplier = 1f;
        public bool IsValid => _camera != null && _targetRenderer != null && _validMaterial;


        public void OnEnable()
        {
            if(PlatformUtils.IsRunningHeadless)
                return;
            Init();
        }
        public void OnDisable()
        {
            if(PlatformUtils.IsRunningHeadless)
                return;
            Cleanup();
        }

        public void Update()
        {
            UpdateCameraSettings();
            UpdateLineSettings();
            UpdateFacing();
        }

        /// <summary>
        /// Init leaves the camera disabled, so depth is rendered only while a caller turns it on
        /// here.
        /// </summary>
        public void SetRendering(bool state)
        {
            if(_camera != null)
                _camera.enabled = state;
        }

        private void Init()
        {
            // Releasing the texture and cancelling the poll from an earlier enable keeps a
            // re-enable from stacking them.
            Cleanup();
            // At quality level 0, Init stops after Cleanup without building the texture or
            // starting the poll.
            if (QualitySettings.GetQualityLevel() == 0)
                return;
            // Linking to destroyCancellationToken also stops the poll when the object is
            // destroyed.
            cts = CancellationTokenSource.CreateLinkedTokenSource(default, destroyCancellationToken);

            _depthDesc = new RenderTextureDescriptor
            {
                autoGenerateMips = false,
                colorFormat = RenderTextureFormat.Depth,
                depthStencilFormat = UnityEngine.Experimental.Rendering.GraphicsFormat.D32_SFloat_S8_UInt,
                depthBufferBits = 32,
                dimension = UnityEngine.Rendering.TextureDimension.Tex2D,
                graphicsFormat = UnityEngine.Experimental.Rendering.GraphicsFormat.None,
                msaaSamples = 1,
                volumeDepth = 1,
                shadowSamplingMode = ShadowSamplingMode.None,
                width = 1,
                height = 1
            };
            
            if (_camera == null)
                _camera = GetComponentInChildren<Camera>();

            if(_targetRenderer == null)
                _targetRenderer = GetComponentInChildren<MeshRenderer>();

            if (materialTemplate != null)
            {
                IsMatValid();
            } 
            
            if(IsValid == false)
            {
                Logger.Error(this, "DepthMeasuringLine prefab is misconfigured!");
                return;
            }

            _depthTexture = new RenderTexture(_depthDesc);
            _depthTexture.name = "InstancedCameraDepthTexture";
            _depthTexture.wrapMode = TextureWrapMode.Clamp;
            _depthTexture.filterMode = FilterMode.Point;

            _camera.targetTexture = _depthTexture;

            _properties = new MaterialPropertyBlock();
            _properties.SetTexture(DTEX_NAME,  _depthTexture);
            _properties.SetFloat(MWRAP_NAME, 1f);
            _properties.SetColor(MAINCOLOR_ID, defaultColor);
            _targetRenderer.SetPropertyBlock(_properties);

            _camera.enabled = false;
            AwaitRenderers(cts.Token).Forget();
        }
        /// <summary>
        /// Checks every 250 ms on the Update loop until setup is valid and both tape ends are
        /// assigned, then enables the renderer and exits. Cancellation ends the wait without
        /// enabling it.
        /// </summary>
        private async UniTaskVoid AwaitRenderers(CancellationToken token)
        {
            while (!token.IsCancellationRequested)
            {
                if(IsValid && tapeStart != null && tapeEnd != null)
                {
                    _targetRenderer.enabled = true;
                    return;
                }
                await UniTask.Delay(250, false, PlayerLoopTiming.Update, token);
            }
        }
        

        /// <summary>
        /// Null checks cover a call made before Init has created anything. The texture's GPU memory
        /// is released, but the object itself is kept.
        /// </summary>
        private void Cleanup()
        {
            if (_depthTexture != null)
            {
                if (_depthTexture.IsCreated())
                {
                    _depthTexture.Release();
                }
            }

            if (_targetRenderer != null)
            {
                _targetRenderer.enabled = false;
            }

            cts?.Cancel();
        }

        private void UpdateCameraSettings()
        {
            if (!IsValid) return;
            // Example: a renderer world scale of (2, 5, 2) gives a far plane of 10 and an
            // orthographic size of 1.
            var scale = _targetRenderer.transform.lossyScale;

            //We use the camera as just a depth texture source, the actual plane is sized by the renderer that we just use to import the depth texture
            _camera.nearClipPlane = NEAR_PLANE;  //always draw the entire region
            _camera.farClipPlane = FAR_PLANE * scale.y * 2; //assumes 1:1:1 render space (by default stretched to 1:5:1 by default)
            _camera.orthographicSize = scale.x / 2; //assumes scale.x == scale.z. scale global x by 0.5 to convert to radius
        }

        private void UpdateLineSettings()
        {
            if (!IsValid) return;

            //convert world unit wrap-width relation, assumes:
            // horizontal wrap requires global x == local y (~5, div by 5, which is graphics you fit x wraps).
            // I suspect our render pipeline scales to world units a little differently
            var wrap = _targetRenderer.transform.lossyScale.y * lineScaleMultiplier; //Using y instead of x since our lines were made pitched 90 deg
            //Use Shader.SetGlobal*() if you prefer higher performance per-render-context
            //this write is needed on every DepthTapeLine update since it relies on local scale

            _properties.SetFloat(MWRAP_NAME, wrap);
            // Sending the block each frame also delivers SetColor's changes. Example: a y scale of
            // 5 with multiplier 2 gives a wrap of 10.
            _targetRenderer.SetPropertyBlock(_properties);
        }

        private void UpdateFacing()
        {
            if (!IsValid) return;
            if (tapeStart == null || tapeEnd == null) return;

            //Update centerpoint to rotate about
            transform.position = tapeEnd.transform.position;

            // X, Z + -Y
            Vector3 direction = tapeStart.position - tapeEnd.position;
            // With tapeStart at (0, 0, 10) and tapeEnd at the origin, forward becomes +Z and the Z
            // scale becomes 10. When the two ends coincide, the rotation is kept and the Z scale
            // drops to 0.
            float dist = 0f;
            if (direction.magnitude != 0f)
            {
                transform.forward = direction;
                dist = direction.magnitude;
            }

            // Y, X + Z
            // This is a stretching fix
            transform.localScale = new Vector3(transform.localScale.x, transform.localScale.y, dist);
            
        }

        /// <summary>
        /// Only the cached block changes here; the renderer sees the new colour when
        /// UpdateLineSettings next pushes the block.
        /// </summary>
        public void SetColor(bool useOwnershipColor)
        {
            if (!IsValid) return;

            Color useColor = useOwnershipColor ? ownershipColor : defaultColor;
            _properties.SetColor(MAINCOLOR_ID, useColor);
        }
        /// <summary>
        /// Checks the serialized template, not the renderer's material, for the depth texture
        /// property.
        /// </summary>
        private bool IsMatValid() => _validMaterial = materialTemplate.HasTexture(DTEX_NAME);
    }
}

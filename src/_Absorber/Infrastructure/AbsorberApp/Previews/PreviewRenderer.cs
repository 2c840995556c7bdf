using _Absorber.Core.Extensions.Logging;
using Microsoft.Extensions.Logging;
using ILogger = Microsoft.Extensions.Logging.ILogger;
using System;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;
using Object = UnityEngine.Object;

namespace _Absorber.Infrastructure.AbsorberApp.Previews
{
    [AbsLog]
    public class PreviewRenderer : IDisposable
    {
        private const float OrthographicForwardOffset = 50f;
        private static Camera _camObj;
        private readonly GameObject _previewTarget;
       
        private Vector3 _modelPosition = Vector3.forward  * OrthographicForwardOffset;
        private Quaternion _modelRotation = Quaternion.identity;
        private Vector3 _modelScale = Vector3.one;
        
        [UsedImplicitly]
        public RenderTexture PreviewTexture { get; }

        public PreviewRenderer(GameObject previewTarget) :
            this(previewTarget, new RenderTextureDescriptor(512,512,RenderTextureFormat.Default,16,1,RenderTextureReadWrite.Linear))
        {
        }
        
        public PreviewRenderer(GameObject previewTarget, RenderTextureDescriptor renderTextureDescriptor)
        {
            _previewTarget = previewTarget;
            PreviewTexture = new RenderTexture(renderTextureDescriptor);
            //initialiseCam
            if (_camObj != null)
            {
                return;
            }
            _camObj = new GameObject
            {
                hideFlags = HideFlags.DontSaveInEditor | HideFlags.DontSaveInBuild,
                name = "Preview Camera",
            }.AddComponent<Camera>();
            _camObj.enabled = false;
            _camObj.orthographic = true;
            _camObj.aspect = 1f;
            _camObj.orthographicSize = 0.5f;
            _camObj.farClipPlane = 100;
            _camObj.transform.forward = Vector3.forward;
            _camObj.clearFlags = CameraClearFlags.SolidColor;
            _camObj.backgroundColor = Color.clear;
        }

        private static Vector3 GetRandomUnitCircleOffset()
        {
            return UnityEngine.Random.onUnitSphere * UnityEngine.Random.Range(1000f, 10000f);
        }

        public void SetTargetPositionAndRotation(Vector3? position, Quaternion? rotation)
        {
            if (position is {} pos)
            {
                _modelPosition = pos + (Vector3.forward * OrthographicForwardOffset);
            }

            if (rotation is {} rot)
            {
                _modelRotation = rot;
            }
        }
        
        public void SetTargetScale(Vector3 scale)
        {
            _modelScale = scale;
        }

        public void DrawPreview()
        {
            if (_camObj == null)
            {
                return;
            }
            var camOffset = GetRandomUnitCircleOffset();   
            _camObj.transform.position = camOffset;
            
            var trs = Matrix4x4.TRS(_modelPosition+camOffset, _modelRotation, _modelScale);
            
            _previewTarget.transform.SetPositionAndRotation(trs.GetPosition(), trs.rotation);
            _previewTarget.transform.localScale = trs.lossyScale;
            
            var camRequest = new UniversalRenderPipeline.SingleCameraRequest()
            {
                destination = PreviewTexture
            };
            _camObj.SubmitRenderRequest(camRequest);
        }

        public void Dispose()
        {
            if (PreviewTexture.IsCreated())
            {
                PreviewTexture.Release();
            }

            if (!Application.isPlaying && _camObj)
            {
                //A bit rough and ready but hopefully this should only run in-editor.
                Object.DestroyImmediate(_camObj.gameObject);
            }
        }

        static ILogger Logger => _loggerLazy.Value;
        private static Lazy<ILogger> _loggerLazy = new(ZLog.GetLogger<PreviewRenderer>);
        
        #if UNITY_EDITOR
        [RuntimeInitializeOnLoadMethod(UnityEngine.RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void OnRuntimeInitializeOnLoadMethod()
        {
            if (!_loggerLazy.IsValueCreated)
            {
                return;
            }
            _loggerLazy = new Lazy<ILogger>(ZLog.GetLogger<PreviewRenderer>);
        }
        #endif
    }
}

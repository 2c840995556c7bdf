/*
 * Records the main camera's world position and rotation into a ring buffer once per Update, and
 * holds helpers that turn camera data into VisionLib intrinsic and extrinsic values. Awake must
 * run before Update, because it caches Camera.main, builds the buffer and adds a disabled helper
 * Camera under the main camera, which OnDestroy removes again. ISAR intrinsics are normalized by
 * dividing the pixel focal lengths and principal point by the image size, the same normalized form
 * that the serialized default intrinsics use. Extrinsics come from the cached AR camera pose
 * shifted by cameraOffset. A rate gate compares the time since _lastFrameTimestamp with 1000 /
 * _maxTrackingFPS milliseconds.
 */
using System;
using System.Linq;
using Cysharp.Threading.Tasks;
using RingBuffer;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.XR.ARFoundation;
using UnityEngine.XR.ARSubsystems;
using Visometry.VisionLib.SDK;
using Visometry.VisionLib.SDK.Core;
using Visometry.VisionLib.SDK.Core.API.Native;
using Visometry.VisionLib.SDK.Core.Details;
using Zenject;
using Pbmse = CalriNia.Isar.Native.CameraMetadataPlaneBackingFormatEnum;
using PbmcsEnum = CalriNia.Isar.Native.CameraMetadataPerceptionColorSpaceEnum;
namespace CalriNia.ARES.Systems.ObjectInteraction.ObjectTracking
{
    public class AresXrCamera : SynchronousTrackingManagerReference
    {
        /// <summary>
        /// Local translation from the AR camera, used as the translation of the VisionLib offset
        /// matrix in GetCurrentExtrinsicData, with identity rotation and unit scale.
        /// </summary>
        [SerializeField]
        private Vector3 cameraOffset = new Vector3(0.0025f, -0.0414f, 0.0641f);

        /// <summary>
        /// ShouldTrackCurrentFrame turns this into a minimum interval of 1000 / _maxTrackingFPS ms,
        /// for example about 33.3 ms at 30. A value of 0 gives an infinite interval, so the gate
        /// never passes.
        /// </summary>
        [Tooltip("Maximum frequency to forward events from the arCameraManager to the worker.")]
        [FormerlySerializedAs("maxTrackingFPS")] [SerializeField]
        private double _maxTrackingFPS = 30.0;

        public bool PushFrameEveryUpdate = false;

        private Camera _arCamera;

        [SerializeField]
        private Camera bufferedCameraComponent;

        private byte[] _rawByteData;

        /// <summary>
        /// Local-clock time, starting when the component is constructed.
        /// </summary>
        private DateTime _lastFrameTimestamp = DateTime.Now;

        private Matrix4x4 _currentCameraTransformMatrix;
        private readonly double skew;

        /// <summary>
        /// Normalized intrinsics read by GenerateDefaultIntrinsics; they are in the same units
        /// ToVLIntrinsic produces by dividing pixel values by the image size.
        /// </summary>
        [SerializeField]
        [Header("Default Camera Intrinsics")]
        private double fx = 0.77;
        [SerializeField]
        private double fy = 0.1377;
        [SerializeField]
        private double cx = 0.49;
        [SerializeField]
        private double cy = 0.47;
        const int ISAR_CAM_WIDTH = 1504;
        const int ISAR_CAM_HEIGHT = 846;

        [SerializeField]
        private int _ringBufferSize = 5;

        private RingBuffer<BufferedPositionAndRotation> _ringBuffer;
        private IsarWebcamDataHandler _isarWebCamController;


        [Inject]
        public void Inject(IsarWebcamDataHandler isarCameraTextureHandler)
        {
            _isarWebCamController = isarCameraTextureHandler;
        }
        
        private void Awake()
        {
            // Cached once here; every later pose read uses this reference, not a fresh Camera.main
            // lookup.
            _arCamera = Camera.main;
           
            // Capacity is read only here, so changing _ringBufferSize after Awake does not resize
            // the buffer.
            _ringBuffer = new RingBuffer<BufferedPositionAndRotation>(_ringBufferSize, true);

            // The helper camera overwrites any serialized bufferedCameraComponent and is disabled
            // so it never renders; OnDestroy destroys its GameObject.
            var bufferedCameraHelper = new GameObject("BufferedCameraHelper");
            bufferedCameraHelper.transform.SetParent(Camera.main.transform);
            bufferedCameraComponent = bufferedCameraHelper.AddComponent<Camera>();
            bufferedCameraComponent.enabled = false;
        }

        private void OnEnable()
        {
        }

        private void IsarWebCamController_OnIsarClientCameraDataReceived(IsarClientCameraData cameraData)
        {
        }

        private void OnDisable()
        {
        }

        private void Update()
        {
            // Adds one pose sample per rendered frame, independent of the tracking rate gate.
            AddCurrentPositionToBuffer();
        }

        private void SampleFrame()
        {
            // The rate gate is consulted only once the synchronous tracking manager reports ready.
            if (syncTrackingManager.IsReady())
            {
                ShouldTrackCurrentFrame();
            }
        }


        private Frame GetFrameFromTexture()
        {
            return null;
        }
        
        /// <summary>
        /// Rejects zero width or height, which ToVLIntrinsic divides by.
        /// </summary>
        private bool ValidateIntrinsics(Isar.Native.CameraIntrinsics cameraMetadataIntrinsics)
        {
            if (cameraMetadataIntrinsics.width == 0 || cameraMetadataIntrinsics.height == 0)
            {
                return false;
            }
            return true;
        }

        private bool ShouldTrackCurrentFrame()
        {
            // Example at 30 FPS: 20 ms since the last frame is below 33.3 ms, so this returns
            // false; at 40 ms it returns true.
            if (DateTime.Now.Subtract(_lastFrameTimestamp).TotalMilliseconds < 1000.0 / _maxTrackingFPS)
                return false;
            return true;
        }

        private IntrinsicData GenerateDefaultIntrinsics(int width, int height)
        {
            // skew is readonly and has no initializer, so 0.0 is passed here, the same skew
            // ToVLIntrinsic uses.
            return new Visometry.VisionLib.SDK.Core.API.Native.IntrinsicData(width, height, fx, fy, cx, cy, skew);
        }
        
        private Visometry.VisionLib.SDK.Core.API.Native.IntrinsicData ToVLIntrinsic(Isar.Native.CameraIntrinsics cameraIntrinsics)
        {
            // Example: width 1504, focalLengthX 1000 and principal point X 752 give fx ≈ 0.665 and
            // cx = 0.5.
            return new Visometry.VisionLib.SDK.Core.API.Native.IntrinsicData(
                (int) cameraIntrinsics.width,
                (int) cameraIntrinsics.height,
                cameraIntrinsics.focalLengthX / (int) cameraIntrinsics.width,
                cameraIntrinsics.focalLengthY / (int) cameraIntrinsics.height,
                cameraIntrinsics.cameraModelPrincipalPointX / (int) cameraIntrinsics.width,
                cameraIntrinsics.cameraModelPrincipalPointY / (int) cameraIntrinsics.height,
                0);
        }

        private ExtrinsicData GetCurrentExtrinsicData()
        {
            var visionLibOffset = Matrix4x4.TRS(cameraOffset, Quaternion.identity, Vector3.one);
            // Converts the cached camera pose plus offset into VisionLib's pose convention; the
            // Vector4 translation is cast to Vector3 below, dropping w.
            CameraHelper.CameraToVLPose(_arCamera, visionLibOffset, out Vector4 translation,
                out Quaternion rotation);
            return new ExtrinsicData(rotation, (Vector3) translation);
        }

        private void AddCurrentPositionToBuffer()
        {
            // Stores world-space values, so the samples do not depend on the camera's parent
            // hierarchy.
            BufferedPositionAndRotation bufferedPose = new BufferedPositionAndRotation()
            {
                Position = _arCamera.transform.position, Rotation = _arCamera.transform.rotation
            };
            _ringBuffer.Add(bufferedPose);
        }


        void OnDestroy()
        {
            // Unity's object bool check is false for a missing or already destroyed camera, so the
            // destroy is skipped then.
            if (bufferedCameraComponent)
                Destroy(bufferedCameraComponent.gameObject);
        }
    }
}

/*
 * Feeds camera frames from the Isar camera controller into VisionLib tracking. Start subscribes to
 * the controller's frame event, and OnDestroy removes that subscription. A frame is dropped if its
 * texture is missing or empty, its extrinsics can't be read, or tracking has not started.
 * Otherwise the metadata pose goes to the webcam position controller and VisionLib intrinsics and
 * extrinsics are built. The image is then copied through the GPU into a reused CPU texture, and a
 * Frame pointing at that texture's memory is pushed to the synchronous tracking manager.
 */
using System;
using CalriNia.ARES.Systems.ObjectInteraction.ObjectTracking;
using CalriNia.Isar.Native;
using Microsoft.MixedReality.Toolkit;
using Unity.Collections;
using Unity.Collections.LowLevel.Unsafe;
using Unity.Profiling;
using UnityEngine;
using UnityEngine.Experimental.Rendering;
using Visometry.VisionLib.SDK.Core;
using Visometry.VisionLib.SDK.Core.API.Native;
using Visometry.VisionLib.SDK.Core.Details;
using Zenject;
using Frame = Visometry.VisionLib.SDK.Core.Frame;

namespace CalriNia.ARES.Systems.ModelTracking
{
    /// <summary>
    /// This will connect the data from Isar to the VisionLib tracking
    /// </summary>
    public class Isar_VisionLib_CameraDataConnector : MonoBehaviour
    {
        [SerializeField] private IsarCamControllerMono _webCamMetadataExampleExtended;
        [SerializeField] private SynchronousTrackingManager synchronousTrackingManager;

        [SerializeField] private Transform cameraPositionHelperTransform;

        [SerializeField] private VisionLibTrackingController _visionLibTrackingController;
        [SerializeField] private IsarWebcamPositionController _isarWebcamPositionController;

        private int _textureWidth = -1;
        private int _textureHeight = -1;

        private RenderTexture _renderTexture;
        [SerializeField] private Texture2D _flippedTexture;

        /// <summary>
        /// Zenject injection replaces any value assigned in the inspector.
        /// </summary>
        [Inject]
        private void Inject(IsarCamControllerMono webCamMetadataExampleExtended)
        {
            _webCamMetadataExampleExtended = webCamMetadataExampleExtended;
        }

        private void Start()
        {
            // This is a Unity object check, so a destroyed controller counts as missing and no
            // listener is added.
            if (_webCamMetadataExampleExtended)
            {
                _webCamMetadataExampleExtended.OnFrameAvailable.AddListener(ProcessIsarClientCameraData);
            }
        }

        private void OnDestroy()
        {
            if (_webCamMetadataExampleExtended)
            {
                _webCamMetadataExampleExtended.OnFrameAvailable.RemoveListener(ProcessIsarClientCameraData);
            }
        }

        private void Update()
        {
        }

        private static readonly ProfilerMarker s_marker = new ProfilerMarker(nameof(ProcessIsarClientCameraData));
        private static readonly ProfilerMarker s_marker_flip = new ProfilerMarker("FlipTexture");

        private static readonly ProfilerMarker s_marker_Pointer = new ProfilerMarker("FlipTexture_GetPointer");

        private void ProcessIsarClientCameraData(IsarClientCameraData clientCameraData)
        {
            if (clientCameraData.ImageTexture == null)
            {
                return;
            }

            if (clientCameraData.ImageTexture.width == 0 || clientCameraData.ImageTexture.height == 0)
            {
                return;
            }

            try
            {
                // Any exception while reading the extrinsics or checking their rotation counts as
                // an invalid frame: it is logged as a warning and the frame is skipped.
                Matrix4x4 extrinsics = clientCameraData.Metadata.extrinsics;
                // Test, if we are getting valid matrix
                extrinsics.rotation.IsValidRotation();
            }
            catch (Exception e)
            {
                Debug.LogWarning(e);
                return;
            }

            using (s_marker.Auto())
            {
                // Frames arriving before tracking starts are dropped here, before any texture
                // work.
                if (!_visionLibTrackingController.TrackingStarted)
                    return;

                IntrinsicData intrinsicData = GetVisionLibIntrinsics(clientCameraData);

                // VL Extrinsics
                Matrix4x4 extrinsics = clientCameraData.Metadata.extrinsics;

                Vector3 extrinsicsPosition = extrinsics.GetPosition();
                Quaternion extrinsicsRotation = extrinsics.rotation;

                // The webcam position controller gets the metadata pose, which also stops it
                // following the main camera for its wait period.
                _isarWebcamPositionController.SetPositionAndRotationFromExternal(extrinsicsPosition, extrinsicsRotation);


                // The VisionLib extrinsics come from the current pose of
                // cameraPositionHelperTransform, not from the matrix read above.
                ExtrinsicData vlExtrinsicsData =
                    UnityTransformToVLExtrinsic(cameraPositionHelperTransform);

                // Frame
                int width = intrinsicData.GetWidth();
                // Image size is taken from the intrinsics, not from the texture.
                int height = intrinsicData.GetHeight();

                // The pointer aims into the memory of _flippedTexture. It stays usable only until
                // that texture is replaced on a size change or written by the next frame.
                nint dataPtr = FlipTextureToPointer(clientCameraData, height, width);

                var image = Image.CreateFromBuffer(dataPtr, width, height);
                Frame vlFrame = new Frame()
                {
                    image = image,
                    intrinsicData = intrinsicData,
                    extrinsicData = vlExtrinsicsData
                };

                synchronousTrackingManager.Push(vlFrame);
            }
        }

        private nint FlipTextureToPointer(IsarClientCameraData clientCameraData, int height, int width)
        {
            // Both fields start at -1, so the first frame always creates the textures; after that
            // they are recreated only when the intrinsic size changes.
            if (_textureHeight != height || _textureWidth != width)
            {
                SetupRenderTextures(width, height);
            }

            FlipATexture(clientCameraData.ImageTexture);

            return ExtractPtrFromFlippedTexture(clientCameraData);
        }

        private static IntrinsicData GetVisionLibIntrinsics(IsarClientCameraData clientCameraData)
        {
            CameraIntrinsics intrinsics = clientCameraData.Metadata.intrinsics;
            // Focal lengths and principal point are divided by the image size to give normalized
            // values. For example, fx = 1000 with width 1280 gives 0.78125, and cx = 640 gives
            // 0.5. The divisors are cast to int first, so fractional sizes are truncated.
            return new IntrinsicData((int)intrinsics.width, (int)intrinsics.height,
                intrinsics.focalLengthX / (int)intrinsics.width,
                intrinsics.focalLengthY / (int)intrinsics.height,
                intrinsics.cameraModelPrincipalPointX / (int)intrinsics.width,
                intrinsics.cameraModelPrincipalPointY / (int)intrinsics.height, 0);
        }

        public ExtrinsicData UnityTransformToVLExtrinsic(Transform unityTransform)
        {
            Quaternion vlPoseQuat = new Quaternion(0, 0, 0, 1);
            Vector4 vlPosePos = new Vector4(0, 0, 0, 0);

            // Builds a camera matrix with Z mirrored by the (1, 1, -1) scale and inverts it to a
            // world-to-camera matrix. It then applies CameraHelper.flipXY and lets CameraHelper
            // convert the result into a VisionLib position and quaternion.
            CameraHelper.WorldToCameraMatrixToVLPose(
                Matrix4x4.Inverse(Matrix4x4.TRS(unityTransform.position,
                    unityTransform.rotation,
                    new Vector3(1, 1, -1))) * CameraHelper.flipXY, ref vlPosePos, ref vlPoseQuat);

            return new ExtrinsicData(vlPoseQuat, vlPosePos);
        }

        private void SetupRenderTextures(int width, int height)
        {
            // RGBA8 target with no depth buffer; the CPU texture that receives the read-back is
            // created at the same size.
            _renderTexture = new RenderTexture(width, height, GraphicsFormat.R8G8B8A8_UNorm,
                GraphicsFormat.None);
            _flippedTexture = new Texture2D(width, height);

            _textureWidth = width;
            _textureHeight = height;
        }

        private Texture2D FlipATexture(Texture2D texture)
        {
            using (s_marker_flip.Auto())
            {
                // Blits with scale (1, 1) and offset (0, 1) into the render texture, then
                // ReadPixels copies from the active render target into the CPU texture. Setting
                // active back to null afterwards restores the default target for other rendering
                // code.
                Graphics.Blit(texture, _renderTexture, new Vector2(1, 1), new Vector2(0, 1));
                RenderTexture.active = _renderTexture;
                // The read region uses the source texture's size, so that texture must not be
                // larger than the intrinsic size used to create _renderTexture.
                _flippedTexture.ReadPixels(new Rect(0, 0, texture.width, texture.height), 0, 0);
                RenderTexture.active = null;
                return _flippedTexture;
            }
        }

        private unsafe nint ExtractPtrFromFlippedTexture(IsarClientCameraData clientCameraData)
        {
            using (s_marker_Pointer.Auto())
            {
                NativeArray<byte> rawTextureView = _flippedTexture.GetRawTextureData<byte>();
                // GetRawTextureData gives a view of the texture's CPU data without copying, and
                // the raw address of that view is returned.
                return new IntPtr(NativeArrayUnsafeUtility.GetUnsafePtr(rawTextureView));
            }
        }
    }
}

/*
 * Lets a user draw annotations with the mouse over a streamed view. While the mode is enabled, a
 * cursor object is placed each frame at the world point under the mouse at an adjustable depth,
 * and left-button presses and releases start and end an annotation in the annotation manager. How
 * that world point is found depends on the overlay tab: the live stream tab temporarily swaps in a
 * projection adjusted to the stream's aspect ratio, while the XR stream tab maps the mouse into
 * the stream image rectangle and uses a dedicated camera. Enabling raises
 * ServerUiAnnotationEnabled, and the tools UI's own enable event switches this mode off.
 */
using System;
using System.Linq;
using CalriNia.ARES.Systems.AppInitialization;
using CalriNia.ARES.Systems.IsarIntegration;
using CalriNia.VeldeLin.Core.Application;
using CalriNia.Isar;
using CalriNia.Isar.Native.Input;
using CalriNia.Isar.Utils;
using Microsoft.MixedReality.Toolkit.Utilities;
using UnityEngine;
using UnityEngine.EventSystems;
using Zenject;

namespace CalriNia.ARES.Systems.ObjectInteraction.Annotation
{
    public class ServerTabAnnotationMediator : MonoBehaviour
    {
        [SerializeField] private GameObject _cursorPrefab;

        [Inject] private AnnotationManager _annotationManager;
        [Inject] private AnnotationMediator _annotationMediator;
        [Inject] private AnnotationToolSettingsViewModel _annotationToolSettingsViewModel;
        [Inject] private IsarPreparationMediator _isarPreparationMediator;
        [Inject] private IsarOverlayWindowHandler _isarOverlayWindowHandler;

        /// <summary>
        /// Depth change per scroll unit; one scroll step at 0.05 moves the cursor 0.05 units
        /// further from the camera.
        /// </summary>
        public float MouseScrollSpeed = 0.05f;
        /// <summary>
        /// Distance from the camera at which the cursor sits, clamped every frame in
        /// UpdateCursorZDistance.
        /// </summary>
        public float CursorZDistance = 0.5f;
        /// <summary>
        /// Remembered between sessions of the mode and reapplied to the manager each time
        /// annotation is enabled.
        /// </summary>
        public AnnotationMode ServerTabAnnotationMode { get; private set; } = AnnotationMode.FreeDraw2D;
        public bool IsAnnotationEnable { get; private set; }

        private GameObject _annotationCursor;
        private Camera _mainCamera;
        private IsarViewPose _isarViewPose;
        /// <summary>
        /// Starts as the main camera's projection and is then replaced by the left-eye projection
        /// from each received view pose.
        /// </summary>
        private Matrix4x4 _projectionIsar;
        private EventSystem _eventSystem;

        private IsarOverlayWindow _isarOverlayWindow => _isarOverlayWindowHandler.IsarOverlayWindow;

        public event Action ServerUiAnnotationEnabled;

        private void OnServerUiAnnotationEnabled()
        {
            ServerUiAnnotationEnabled?.Invoke();
        }

        public void Start()
        {
            // Under MonoXr usage nothing is set up, so the camera, event system and pose source
            // all stay unset.
            if (CalnoDex.IsarUsage == CalnoDex.IsarUsageType.MonoXr)
                return;
            _mainCamera = CameraCache.Main;
            // The EventSystem is looked up on the main camera's object and is used only to detect
            // UI interaction.
            _eventSystem = _mainCamera.GetComponent<EventSystem>();
            _isarViewPose = new IsarViewPose();
            _isarViewPose.ViewPoseReceived += OnViewPoseReceived;
            _projectionIsar = _mainCamera.projectionMatrix;

            _annotationMediator.ToolsUiAnnotationEnabled += AnnotationMediator_ToolsUiAnnotationEnabled;
        }

        /// <summary>
        /// When annotation is enabled from the tools UI, this mode is switched off and the overlay
        /// window's annotation UI is updated to match.
        /// </summary>
        private void AnnotationMediator_ToolsUiAnnotationEnabled()
        {
            if (!IsAnnotationEnable)
                return;
            EnableAnnotation(false);
            _isarOverlayWindow.UpdateAnnotationUi(false);
        }

        private void OnViewPoseReceived(in IsarXrPose viewPose)
        {
            _projectionIsar = viewPose.projLeft.ToUnity();
        }

        public void OnDestroy()
        {
            DestroyAnnotationCursor();
            _annotationMediator.ToolsUiAnnotationEnabled -= AnnotationMediator_ToolsUiAnnotationEnabled;
        }

        /// <summary>
        /// Enabling spawns a new cursor and hands its transform to the manager; disabling destroys
        /// the cursor.
        /// </summary>
        public void EnableAnnotation(bool isEnable)
        {
            IsAnnotationEnable = isEnable;
            if (isEnable)
            {
                OnServerUiAnnotationEnabled();
                SetAnnotationMode(ServerTabAnnotationMode);
                SpawnAnnotationCursor();
                _annotationManager.CursorTransform = _annotationCursor.transform;
            }
            else
            {
                DestroyAnnotationCursor();
            }
        }

        public void SetAnnotationMode(AnnotationMode annotationMode)
        {
            ServerTabAnnotationMode = annotationMode;
            _annotationManager.CurrentAnnotationMode = annotationMode;
        }

        private void SpawnAnnotationCursor()
        {
            _annotationCursor = Instantiate(_cursorPrefab);
        }

        private void DestroyAnnotationCursor()
        {
            // The field is nulled afterwards so that a repeated call, such as from OnDestroy, does
            // nothing.
            if (_annotationCursor != null)
                Destroy(_annotationCursor);
            _annotationCursor = null;
        }

        private void LateUpdate()
        {
            if (!IsAnnotationEnable)
                return;

            // The cursor is moved before clicks are handled, so an annotation starts at the
            // current mouse position.
            UpdateCursorPosition();
            UpdateCursorZDistance();

            if (UnityEngine.Input.GetMouseButtonDown(0))
            {
                // Presses and releases are ignored while any UI element is selected, so clicks on
                // overlay controls do not draw.
                if (IsUiPressed())
                {
                    return;
                }

                _annotationManager.AnnotationStarted();
            }
            else if (UnityEngine.Input.GetMouseButtonUp(0))
            {
                if (IsUiPressed())
                {
                    return;
                }

                _annotationManager.AnnotationEnded();
            }
        }

        private bool IsUiPressed()
        {
            // Any selected UI element counts, even one that is no longer under the mouse.
            var selectedUiGameObject = _eventSystem.currentSelectedGameObject;
            // Check if any UI element is currently being interacted with
            return selectedUiGameObject != null;
        }

        private void UpdateCursorZDistance()
        {
            float scroll = UnityEngine.Input.mouseScrollDelta.y;
            CursorZDistance += scroll * MouseScrollSpeed;
            // Ensure annotation plane is clamping within the viewing frustum
            float minZDistance = _mainCamera.nearClipPlane + 0.1f;
            float maxZDistance = 5f;
            CursorZDistance = Mathf.Clamp(CursorZDistance, minZDistance, maxZDistance);
        }

        private void UpdateCursorPosition()
        {
            var tabType = _isarOverlayWindowHandler.CurrentTabType;

            // Tab types other than the two stream tabs place the cursor at the world origin.
            var mousePosition = tabType switch
            {
                IsarOverlayTabType.LiveStream => GetScreenToWorldPositionOnLiveStream(),
                IsarOverlayTabType.LiveXRStream => GetScreenToWorldPositionOnXrStream(),
                _ => Vector3.zero
            };

            _annotationCursor.transform.position = mousePosition;
        }

        private Vector3 GetScreenToWorldPositionOnLiveStream()
        {
            var originalProjectionMatrix = _projectionIsar;
            var overridenProjectionMatrix = originalProjectionMatrix;
            var cameraAspect = _mainCamera.aspect;
            float streamWidth = _isarPreparationMediator.StreamConnectionInfo.ConnectionInfo.renderConfig.width;
            float streamHeight = _isarPreparationMediator.StreamConnectionInfo.ConnectionInfo.renderConfig.height;
            var streamAspect = streamWidth / streamHeight;
            // For example, a 16:9 screen (1.78) showing a 4:3 stream (1.33) gives 1.33, so m11 and
            // m12 are multiplied by 1.33; equal aspects leave the matrix unchanged.
            var aspectDiff = cameraAspect / streamAspect;
            if (aspectDiff > 1f)
            {
                //stream is thinner than screen
                //wider fov
                overridenProjectionMatrix.m11 *= aspectDiff;
                overridenProjectionMatrix.m12 *= aspectDiff;
            }
            else if (aspectDiff < 1f)
            {
                //tighter fov
                overridenProjectionMatrix.m00 *= 1f / aspectDiff;
                overridenProjectionMatrix.m02 *= 1f / aspectDiff;
            }
            // The adjusted projection is used only for this conversion and is restored before
            // returning, so rendering keeps the original matrix.
            _mainCamera.projectionMatrix = overridenProjectionMatrix;

            // In Unity the z of a screen point is a distance from the camera in world units, which
            // is how CursorZDistance sets the depth.
            Vector3 mousePosition = new(UnityEngine.Input.mousePosition.x, UnityEngine.Input.mousePosition.y, CursorZDistance);

            Vector3 mouseViewportPosition = _mainCamera.ScreenToViewportPoint(mousePosition);

            var mousePositionWorld = _mainCamera.ViewportToWorldPoint(mouseViewportPosition);
            _mainCamera.projectionMatrix = originalProjectionMatrix;
            return mousePositionWorld;
        }

        private Vector3 GetScreenToWorldPositionOnXrStream()
        {
            // The stream camera is found by the layer named XrLiveStreamCamera; if it is missing,
            // or there is no overlay window, the method logs an error and returns the origin.
            var xrCamera = Camera.allCameras.FirstOrDefault(cam =>
                cam.gameObject.layer == LayerMask.NameToLayer("XrLiveStreamCamera"));

            if (xrCamera == null || _isarOverlayWindow == null)
            {
                Debug.LogError("Could not find live xr stream camera");
                return Vector3.zero;
            }

            RectTransform videoTransform = _isarOverlayWindow.XrImageRect;
            Vector2 mousePositionOnScreen = UnityEngine.Input.mousePosition;

            Vector2 localClickPosition;
            // Passing no camera treats the image rectangle as lying in a screen-space overlay
            // canvas.
            RectTransformUtility.ScreenPointToLocalPointInRectangle(videoTransform, mousePositionOnScreen, null,
                out localClickPosition);

            // Rect.PointToNormalized clamps to the 0 to 1 range, so a click outside the image is
            // pinned to its nearest edge, which makes the result usable as viewport coordinates.
            Vector2 normPoint = Rect.PointToNormalized(videoTransform.rect, localClickPosition);
            Vector3 mousePositionOnXrStream = new(normPoint.x, normPoint.y, CursorZDistance);

            return xrCamera.ViewportToWorldPoint(mousePositionOnXrStream);
        }
    }


}

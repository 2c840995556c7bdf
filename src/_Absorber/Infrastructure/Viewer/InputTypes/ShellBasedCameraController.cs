/*
 * Drives a single camera transform for a map viewer: it keeps the camera between two shells around
 * the map center, switches between orthographic and perspective projection, and pans or zooms the
 * map rather than the camera. Input calls (Move, Zoom, Skew, FocusOn, ResetHeading, view-mode
 * presses) either change the transform directly, start an async smoothing task, or set a pending
 * map target. Update then moves the map toward that target each frame and recomputes projection
 * mode and orthographic size from the camera's pitch and height. FixedUpdate re-clamps the camera
 * into the outer shell. Running smoothing and focus tasks are tracked by cancellation sources, so
 * a new request or direct input cancels the previous one.
 */
using System;
using System.Threading;
using _Absorber.Core;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.Input.Abstract;
using _Absorber.Core.Jobs.Structs;
using _Absorber.Core.Maps.Locations;
using _Absorber.Core.Services.Camera;
using _Absorber.Core.Singleton;
using _Absorber.Core.Utility.MathUtils;
using _Absorber.Infrastructure.Jobs.UpdateJobs;
using _Absorber.Infrastructure.Maps.ActiveMap;
using Cysharp.Threading.Tasks;
using JobIt.Runtime.Impl.JobScheduler;
using Microsoft.Extensions.Logging;
using Unity.Netcode;
using UnityEngine;
using ZLogger;
using Application = UnityEngine.Application;
using ILogger = Microsoft.Extensions.Logging.ILogger;
using Object = System.Object;

namespace _Absorber.Infrastructure.Viewer.InputTypes
{
    [AbsLog]
    public class ShellBasedCameraController : ICameraController
    {
        public ShellBasedCameraSettings Settings
        {
            get => _settings;
            set => _settings = value;
        }

        public Action<bool> ViewModeChanged { get; set; }
        public float RelativeZoomPosition { get; set; }

        /// <summary>
        /// Caches Camera.main and looks it up again whenever the cached reference compares equal to
        /// null, including after the camera object is destroyed.
        /// </summary>
        private Camera MainCamera
        {
            get
            {
                if (_camera == null)
                {
                    _camera = Camera.main;
                }

                return _camera;
            }
        }

        private static ILogger Logger => _loggerLazy.Value;

        /// <summary>
        /// Static and not readonly so the load-time hook below can replace it.
        /// </summary>
        private static Lazy<ILogger> _loggerLazy = new Lazy<ILogger>(() => ZLog.GetLogger<ShellBasedCameraController>());

        /// <summary>
        /// Straight-down pitch of 90 degrees; it is the orthographic pose and the reference pitch
        /// used by UpdateTargetPosition and ResetHeading.
        /// </summary>
        private static readonly Quaternion OrthoDefaultRotation = Quaternion.Euler(90, 0, 0);
        private ShellBasedCameraSettings _settings;
        private readonly Transform _target;
        private Vector3 _lastKnownMousePosition;

        /// <summary>
        /// Null until SetPivotPoint is called, and Move(Vector2) does nothing while it is null.
        /// </summary>
        private Vector3? _currentPivotPoint;
        private Camera _camera;
        private Location _pivotLocation;
        /// <summary>
        /// Pending map center that Update eases the map toward. It is cleared once reached, and
        /// also by FocusOn and SetMapZoom so they do not compete with the easing.
        /// </summary>
        private (double lon, double lat)? _locationTarget = null;
        /// <summary>
        /// The initializer is only a default, because the constructor overwrites it with the active
        /// map's min and max zoom.
        /// </summary>
        private readonly (float Min, float Max) _zoomBounds = (4.01f, 20);
        /// <summary>
        /// Perspective pose that is restored when leaving orthographic mode, saved again each time
        /// the camera is reset or switched to orthographic.
        /// </summary>
        private Vector3 _savedPosition;
        private Quaternion _savedRotation;
        /// <summary>
        /// Horizontal plane through the pivot point that Move(Vector2) raycasts mouse rays against.
        /// </summary>
        private Plane _hitDetectionPlane;
        private CancellationTokenSource _smoothCancellationToken;
        private CancellationTokenSource _focusSource;
        private CancellationTokenSource _cameraFollowSource;

        /// <summary>
        /// Tracks requested mode transitions, including in-progress smoothing, separately from the
        /// camera's actual orthographic flag.
        /// </summary>
        private ModeChangeState _modeChangeState = ModeChangeState.Orthographic;

        private ShellData innerShell => _settings.innerShell;
        private ShellData outerShell => _settings.outerShell;
        /// <summary>
        /// Refreshed at the start of every Update and used for box and ground checks by Move and
        /// Skew.
        /// </summary>
        private CamHeightStruct _camHeightData;

        private static Vector3 mapForward => ShellData.Forward;
        private static Vector3 mapRight => ShellData.Right;
        private static Vector3 mapUp => ShellData.Up;
        private static Vector3 mapCenter => ShellData.Center;
        private readonly float _maxZoom;
        private readonly float _minZoom;
        private const float OrthoDist = 10;

        /// <summary>
        /// Works out a perspective pose by placing the target halfway between the two shell tops,
        /// looking straight down, then pitching it 30 degrees about the map center and clamping it
        /// into the outer shell. That pose is stored as the saved perspective pose, and the target
        /// is put back into the orthographic start pose with an immediate reset. ActiveMap.Current
        /// must exist, because the zoom limits are read from it here.
        /// </summary>
        public ShellBasedCameraController(Component target, ShellBasedCameraSettings settings)
        {
            _settings = settings;
            _target = target.transform;
            Vector3 startingPosition = (outerShell.TopPoint - innerShell.TopPoint) / 2 + innerShell.TopPoint;
            _target.SetPositionAndRotation(startingPosition, OrthoDefaultRotation);
            _target.RotateAround(mapCenter, _target.right, -30);

            ClampPointInShell(_target.position, outerShell, out Vector3 pos);
            Quaternion rot = _target.rotation;
            _target.SetPositionAndRotation(startingPosition, OrthoDefaultRotation);
            ResetCamera();
            _savedRotation = rot;
            _savedPosition = pos;
            _lastKnownMousePosition = mapCenter;
            _maxZoom = ActiveMap.Current.GetMaxZoom();
            _minZoom = ActiveMap.Current.GetMinZoom();
            _zoomBounds = (ActiveMap.Current.GetMinZoom(), ActiveMap.Current.GetMaxZoom());
        }

        /// <summary>
        /// Runs at subsystem registration before a play session starts. If the static logger was
        /// already created, it swaps in a fresh lazy so the next access asks ZLog for a new logger.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void OnRuntimeInitializeOnLoadMethod()
        {
            if (_loggerLazy.IsValueCreated)
            {
                _loggerLazy = new Lazy<ILogger>(() => ZLog.GetLogger<ShellBasedCameraController>());
            }
        }

        public void OnViewModeButtonPressed(bool isOrtho)
        {
            OnViewModeButtonPressedAsync(isOrtho, ActiveMap.Current.destroyCancellationToken).Forget();
        }

        /// <summary>
        /// Keeps the current pitch if it lies within the allowed angle range, otherwise falls back
        /// to 90 degrees, and sets the heading to mapForward. The camera is then placed at its
        /// current distance from the center, behind the center along the new view direction, so it
        /// looks at the center. The move is animated through SmoothTo.
        /// </summary>
        public void ResetHeading()
        {
            float invertedTilt = Vector3.SignedAngle(Vector3.ProjectOnPlane(_target.forward, mapUp), _target.forward, _target.right);
            if (invertedTilt < _settings.minimalAngle || invertedTilt > _settings.maximalAngle)
            {
                invertedTilt = OrthoDefaultRotation.eulerAngles.x;
            }

            Quaternion targetRotation = Quaternion.LookRotation(mapForward, mapUp);
            Quaternion tilt = Quaternion.AngleAxis(invertedTilt, mapRight);
            targetRotation *= tilt;
            float originalDistance = (_target.position - mapCenter).magnitude;
            Vector3 camLocalPositionOffset = targetRotation * Vector3.forward * originalDistance;
            Vector3 targetPosition = mapCenter - camLocalPositionOffset;
            SmoothTo(targetPosition, targetRotation).Forget();
        }

        /// <summary>
        /// Makes billboards face the given camera, or face this controller's target when null is
        /// passed. The follow token source is replaced on each call.
        /// </summary>
        public void SetFollowCamera(Camera userCamera)
        {
            _cameraFollowSource?.Cancel();
            _cameraFollowSource = new CancellationTokenSource();

            UpdateJobScheduler.GetJobObject<BillboardUpdateJob, BillboardElement>().billboardTarget = userCamera == null ? _target : userCamera.transform;
        }

        /// <summary>
        /// Switching to orthographic is accepted from Perspective or SmoothingToPerspective; it
        /// saves the current pose and starts a smooth reset. Switching to perspective is accepted
        /// from Orthographic or SmoothingToOrthographic; it smooths back to the saved pose and sets
        /// Perspective only if that smoothing was not cancelled. A request matching the current
        /// direction changes nothing.
        /// </summary>
        private async UniTaskVoid OnViewModeButtonPressedAsync(bool isOrtho, CancellationToken token)
        {
            if ((_modeChangeState == ModeChangeState.Perspective || _modeChangeState == ModeChangeState.SmoothingToPerspective) && isOrtho)
            {
                _modeChangeState = ModeChangeState.SmoothingToOrthographic;
                _savedPosition = _target.position;
                _savedRotation = _target.rotation;
                ResetCamera(true, token).Forget();
            }
            else if (_modeChangeState == ModeChangeState.Orthographic || _modeChangeState == ModeChangeState.SmoothingToOrthographic)
            {
                if (isOrtho == false)
                {
                    _modeChangeState = ModeChangeState.SmoothingToPerspective;
                    ViewModeChanged?.Invoke(isOrtho);
                    if(await SmoothTo(_savedPosition, _savedRotation,token))
                    {
                        _modeChangeState = ModeChangeState.Perspective;
                    }
                }
            }
        }

        /// <summary>
        /// Cancels the running SmoothTo and, by default, the focus task started by FocusOn. With
        /// setState the mode state is snapped to the camera's real projection, so an interrupted
        /// transition does not stay in a Smoothing state.
        /// </summary>
        private void CancelSmoothing(bool setState = false, bool cancelRemoteMapMovement = true)
        {
            if (cancelRemoteMapMovement)
            {
                _focusSource?.Cancel();
                _focusSource = null;
            }

            _smoothCancellationToken?.Cancel();
            if (setState)
            {
                _modeChangeState = MainCamera.orthographic ? ModeChangeState.Orthographic : ModeChangeState.Perspective;
            }
        }

        /// <summary>
        /// Starts by cancelling any earlier smoothing, so only one runs at a time, and links its
        /// own source to the caller's token. Each frame it takes the direction from a straight lerp
        /// and the distance to the center from a lerp of the two radii, so the path bends around
        /// the center instead of cutting through it. For example, radii 10 and 20 at factor 0.5
        /// give distance 15. Once factor reaches 1 the exact target is applied. The return value is
        /// false if the task was cancelled.
        /// </summary>
        async UniTask<bool> SmoothTo(Vector3 targetPosition, Quaternion targetRotation, CancellationToken token = default(CancellationToken))
        {
            CancelSmoothing();

            _smoothCancellationToken = CancellationTokenSource.CreateLinkedTokenSource(token);
            token = _smoothCancellationToken.Token;
            Vector3 startingPosition;
            Quaternion startingRotation;
            _target.GetPositionAndRotation(out startingPosition, out startingRotation);
            float factor = 0;

            while (factor < 1)
            {
                await UniTask.NextFrame(token).SuppressCancellationThrow();
                if (token.IsCancellationRequested)
                {
                    return false;
                }

                // The factor can pass 1 on the last frame; Vector3.Lerp and Slerp clamp it, and
                // the final assignment below snaps to the exact target.
                factor += Time.deltaTime / _settings.modeTransitionDuration;
                Vector3 position = Vector3.Lerp(startingPosition, targetPosition, factor) - mapCenter;
                Vector3 rBorder = position.normalized * Mathf.Lerp((startingPosition - mapCenter).magnitude, (targetPosition - mapCenter).magnitude, factor);
                Vector3 newPos = rBorder + mapCenter;
                Quaternion rot = Quaternion.Slerp(startingRotation, targetRotation, factor);
                _target.SetPositionAndRotation(newPos, rot);
            }

            _target.SetPositionAndRotation(targetPosition, targetRotation);

            return !token.IsCancellationRequested;
        }

        /// <summary>
        /// Converts the hit point to map coordinates and builds the drag plane at the hit point's
        /// height.
        /// </summary>
        public void SetPivotPoint(Vector3 hitPosition)
        {
            _currentPivotPoint = hitPosition;
            ActiveMap.Current.GetCoordsByWorldPosition(_currentPivotPoint.Value, out double hittedLon, out double hittedLat);
            _pivotLocation = new Location()
            {
                Latitude = hittedLat,
                Longitude = hittedLon
            };
            var height = _currentPivotPoint.Value;
            _hitDetectionPlane = new Plane(Vector3.up, height);
        }

        /// <summary>
        /// Same as the overload above, but the caller supplies the location, so no coordinate
        /// lookup is made.
        /// </summary>
        public void SetPivotPoint(Vector3 hitPosition, Location hitLocation)
        {
            _currentPivotPoint = hitPosition;
            _pivotLocation = hitLocation;
            _hitDetectionPlane = new Plane(Vector3.up, hitPosition);
        }

        /// <summary>
        /// Cancels smoothing and raycasts the mouse onto the pivot plane. It returns false if the
        /// ray misses the plane or the hit lies outside the camera-height box. Otherwise it hands
        /// the hit point to the world-space overload.
        /// </summary>
        public bool Move(Vector2 mousePosition)
        {
            if (_currentPivotPoint == null)
            {
                return false;
            }

            CancelSmoothing(true);
            Ray ray = MainCamera.ScreenPointToRay(mousePosition);
            Vector3 hitPosition;
            if (_hitDetectionPlane.Raycast(ray, out float distance))
            {
                hitPosition = ray.origin + ray.direction * distance;
            }
            else
            {
                return false;
            }

            if (!_camHeightData.IsPositionInBox(hitPosition))
            {
                return false;
            }

            Move(hitPosition);
            return true;
        }

        /// <summary>
        /// Sets the map target so the map moves by the difference between the hit coordinates and
        /// the pivot's. For example, pivot lon 10, hit lon 10.5 and map lon 20 give target lon
        /// 19.5. Without a pivot location, or with usePivot false, the map position is the
        /// reference instead. Any running focus animation is cancelled.
        /// </summary>
        public bool Move(Vector3 hitPoint, bool usePivot = true)
        {
            _focusSource?.Cancel();
            _focusSource = null;
            ActiveMap.Current.GetCoordsByWorldPosition(hitPoint, out double hittedLon, out double hittedLat);
            ActiveMap.Current.GetPosition(out double mapLon, out double mapLat);

            var dLon = hittedLon - (usePivot ? _pivotLocation?.Longitude ?? mapLon : mapLon);
            var dLat = hittedLat - (usePivot ? _pivotLocation?.Latitude ?? mapLat : mapLat);
            _locationTarget = (mapLon - dLon, mapLat - dLat);
            return true;
        }

        /// <summary>
        /// Velocity state for the SmoothDamp calls in Update, reset to zero whenever no target is
        /// pending.
        /// </summary>
        private double _dLatVector;
        private double _dLonVector;
        /// <summary>
        /// Every frame while playing with a valid map, it refreshes height data, projection and
        /// ortho size. Only the network owner then eases the map toward _locationTarget.
        /// </summary>
        public void Update(float deltaTime)
        {
            if (ActiveMap.IsInvalid)
                return;
            
            if (!Application.isPlaying)
            {
                return;
            }

            _camHeightData = ScriptableObjectSingleton<CamHeightData>.Instance.GetJobData();
            UpdateTargetPosition();

            MainCamera.fieldOfView = _settings.cameraFoV;
            if (!_locationTarget.HasValue)
            {
                _dLatVector = 0;
                _dLonVector = 0;
                return;
            }

            if (!ActiveMap.NetworkOwnershipManager.IsOwner || deltaTime < 0)
                return;

            ActiveMap.Current.GetPosition(out var lon, out var lat);
            // Compares as floats with a 1e-6 tolerance; when close enough it snaps exactly onto
            // the target and clears it.
            if (Mathf.Abs((float)lon - (float)_locationTarget.Value.lon) < 0.000001f &&
                Mathf.Abs((float)lat - (float)_locationTarget.Value.lat) < 0.000001f)
            {
                ActiveMap.Current.SetPosition(_locationTarget.Value.lon, _locationTarget.Value.lat);
                _locationTarget = null;
                return;
            }
            // An infinite max speed means only mapLerpFactor, passed as SmoothDamp's smoothing
            // time, limits how fast the map moves.
            double lonQ = MathUtils.SmoothDamp(lon, _locationTarget.Value.lon, ref _dLonVector, _settings.mapLerpFactor, double.PositiveInfinity, deltaTime);
            double latQ = MathUtils.SmoothDamp(lat, _locationTarget.Value.lat, ref _dLatVector, _settings.mapLerpFactor, double.PositiveInfinity, deltaTime);

            ActiveMap.Current.SetPosition(lonQ, latQ);
        }

        /// <summary>
        /// Rotates by identity and zero, so the only effects are the shell clamp and, at suitable
        /// pitch, the re-centering step in UpdateCamPosition.
        /// </summary>
        public void FixedUpdate()
        {
            UpdateCamPosition(null, 0f);
        }

        /// <summary>
        /// Animates the map to the hit coordinates while zooming in by ZoomAmount, clamped to the
        /// map's zoom range. It cancels any pending pan target, the map's own smoothing, and an
        /// earlier focus.
        /// </summary>
        public void FocusOn(Vector3 hitLocation)
        {
            _locationTarget = null;

            ActiveMap.Current.GetCoordsByWorldPosition(hitLocation, out double lon, out double lat);
            float level = ActiveMap.Current.GetZoomLevel();
            ActiveMap.Current.CancelMapStateSmooth();
            _focusSource?.Cancel();
            _focusSource = new CancellationTokenSource();
            ActiveMap.Current.SetMapStateSmooth(lat, lon, Mathf.Clamp(level + _settings.ZoomAmount, _minZoom, _maxZoom), _settings.focusSpeed, token:_focusSource.Token);
        }

        private float CalculateAngleToPlane()
        {
            return Vector3.SignedAngle(mapUp, _target.up, _target.forward);
        }

        /// <summary>
        /// Applies pitch from direction.y and yaw about the center from direction.x. In perspective
        /// mode, if the move takes a camera that was above ground to below ground, the previous
        /// position and rotation are restored.
        /// </summary>
        public void Skew(Vector2 direction)
        {
            bool wasOverGround = _camHeightData.IsAboveGround(_target.position);
            CancelSmoothing(true, false);
            _target.GetPositionAndRotation(out Vector3 position, out Quaternion rotation);
            Quaternion rotateBy = Quaternion.AngleAxis(-_settings.rotationSpeed * direction.y, Vector3.right);
            float rotationDelta = _settings.rotationSpeed * direction.x;
            UpdateCamPosition(rotateBy, rotationDelta);
            if (wasOverGround && !MainCamera.orthographic && !_camHeightData.IsAboveGround(_target.position))
            {
                Logger.ZLogTrace($"Main Camera has Intersected something, cancelling movement");
                _target.SetPositionAndRotation(position, rotation);
                return;
            }
        }

        /// <summary>
        /// Applies the extra local rotation and then checks the tilt, read as 0 to 360 degrees.
        /// When the tilt is strictly between the minimal and maximal angle and the rotated up
        /// vector points upward, the camera is put on the line through the center along its current
        /// forward, at the same distance. It then orbits the center by rotationDelta and clamps the
        /// result into the outer shell.
        /// </summary>
        private void UpdateCamPosition(Quaternion? rotateBy = null, float? rotationDelta = 0)
        {
            Quaternion perform = rotateBy ?? Quaternion.identity;

            Quaternion rotation = _target.rotation * perform;
            Vector3 direction = rotation * Vector3.up;
            Vector3 forwardDir = rotation * Vector3.forward;
            Vector3 shellCenter = mapCenter;
            float tilt = (rotation.eulerAngles.x + 360) % 360;
            if (tilt > _settings.minimalAngle && tilt < _settings.maximalAngle && direction.y > 0)
            {
                Vector3 mirroredPosition = shellCenter - _target.forward * (_target.position - shellCenter).magnitude;
                _target.SetPositionAndRotation(mirroredPosition, rotation);
            }

            if (rotationDelta != null)
            {
                _target.RotateAround(shellCenter, Vector3.up, rotationDelta.Value);
            }

            ClampPointInShell(_target.position, outerShell, out Vector3 clamped);
            _target.position = clamped;
        }

        private void UpdateTargetPosition()
        {
            // Orthographic when the pitch is within orthographicAngle degrees of the straight-down
            // pitch.
            SetCameraMode(Mathf.Abs(_target.rotation.eulerAngles.x - OrthoDefaultRotation.eulerAngles.x) < _settings.orthographicAngle);
            UpdateOrthoSize();
        }

        /// <summary>
        /// Acts only on an actual change. Going orthographic removes the bit shifted by
        /// PerspectiveOnlyLayerMask from the culling mask, and going perspective adds it back.
        /// Billboard constraints are enabled only in perspective, and ViewModeChanged is raised.
        /// </summary>
        private void SetCameraMode(bool orthographic)
        {
            bool wasOrtho = MainCamera.orthographic;
            MainCamera.orthographic = orthographic;
            if (MainCamera.orthographic != wasOrtho)
            {
                var mask = MainCamera.cullingMask;
                if (MainCamera.orthographic)
                {
                    var mask2 = ~(1 << _settings.PerspectiveOnlyLayerMask);
                    MainCamera.cullingMask = mask & mask2;
                }
                else
                {
                    var mask2 = 1 << _settings.PerspectiveOnlyLayerMask;
                    MainCamera.cullingMask = mask | mask2;
                }

                UpdateJobScheduler.GetJobObject<BillboardUpdateJob, BillboardElement>().useConstraints = !MainCamera.orthographic;
                ViewModeChanged?.Invoke(MainCamera.orthographic);
            }
        }

        /// <summary>
        /// Maps the camera's distance from the center to a 0 to 1 position between the inner and
        /// outer shell tops. For example, inner 10, outer 20 and camera 15 give 0.5. The ortho size
        /// is interpolated from that position and scaled by the square root of the map's relative
        /// area. If both shells have the same height, the position is fixed at 1 to avoid dividing
        /// by zero.
        /// </summary>
        private void UpdateOrthoSize()
        {
            float innerShellHeight = (innerShell.TopPoint - mapCenter).magnitude;
            float outerShellHeight = (outerShell.TopPoint - mapCenter).magnitude;
            var currentCamHeight = (_target.position - mapCenter).magnitude;

            RelativeZoomPosition = innerShellHeight == outerShellHeight ? 1 : Mathf.Clamp01((currentCamHeight - innerShellHeight) / (outerShellHeight - innerShellHeight));
            float currentOrtho = Mathf.Lerp(_settings.minOrthographicSize, _settings.maxOrthographicSize, RelativeZoomPosition);

            MainCamera.orthographicSize = currentOrtho * Mathf.Sqrt((ShellData.RelativeMapDimensions.x * ShellData.RelativeMapDimensions.y));
        }

        public void Zoom(float direction, bool canZoomMap, bool directMapZoom)
        {
            CancelSmoothing(true);
            ZoomInShell(direction, canZoomMap, directMapZoom);
        }

        /// <summary>
        /// Does nothing unless map zoom is allowed, and directMapZoom is not used. The step is made
        /// frame-rate independent with Time.deltaTime.
        /// </summary>
        private void ZoomInShell(float direction, bool canZoomMap, bool directMapZoom)
        {
            if (!canZoomMap)
                return;

            ZoomMap(direction * _settings.mapZoomSpeed * Time.deltaTime);
        }

        /// <summary>
        /// Stores the world point that later zoom steps keep under the cursor.
        /// </summary>
        public void SetMousePosition(Vector3 hitPositionSurface)
        {
            _lastKnownMousePosition = hitPositionSurface;
        }

        private void ZoomMap(float direction)
        {
            var level = ActiveMap.Current.GetZoomLevel();
            ActiveMap.Current.GetCoordsByWorldPosition(_lastKnownMousePosition, out double initialLon, out double initialLat);
            SetMapZoom(level + direction, initialLon, initialLat);
        }

        /// <summary>
        /// Zooms while keeping the map point under the last mouse position fixed. It reads that
        /// point's coordinates before and after the zoom and shifts the map by the difference,
        /// clamped to plus or minus 10 per axis. Clearing _locationTarget stops Update from pulling
        /// the map back to an older pan target.
        /// </summary>
        private void SetMapZoom(float zoom, double initialLon, double initialLat)
        {
            float z = Mathf.Clamp(zoom, _zoomBounds.Min, _zoomBounds.Max);
            ActiveMap.Current.SetZoomLevel(z);

            ActiveMap.Current.GetCoordsByWorldPosition(_lastKnownMousePosition, out double lon, out double lat);
            ActiveMap.Current.GetPosition(out double mapLon, out double mapLat);

            var dLon = initialLon - lon;
            var dLat = initialLat - lat;
            const double border = 10f;
            dLon = Math.Clamp(dLon, -border, border);
            dLat = Math.Clamp(dLat, -border, border);

            ActiveMap.Current.SetPosition(mapLon + dLon, mapLat + dLat);
            _locationTarget = null;
        }

        /// <summary>
        /// Pulls the point into a rounded box. First each axis component of the offset from the
        /// center is clamped to the box shrunk by the corner radius, then the result is pushed out
        /// by the radius toward the original point. For example, half size 5 and radius 1 clamp 6
        /// along right to 4, and the push gives 5. A point already inside the shrunk box comes back
        /// unchanged, because the zero difference normalizes to zero.
        /// </summary>
        private void ClampPointInShell(Vector3 pos, ShellData shell, out Vector3 clamped)
        {
            Vector3 shellCenter = mapCenter;
            Vector3 relativePos = pos - shellCenter;
            Vector3 shellHalfSize = shell.Size;
            float radius = shell.CornerDistance;
            _ = MainCamera.orthographic;

            Vector3 projectedPosForward = Vector3.Project(relativePos, mapForward);
            Vector3 projectedPosRight = Vector3.Project(relativePos, mapRight);
            Vector3 projectedPosUp = Vector3.Project(relativePos, mapUp);

            float posForwardMagnitude = projectedPosForward.magnitude;
            float posRightMagnitude = projectedPosRight.magnitude;
            float posUpMagnitude = projectedPosUp.magnitude;

            // Both horizontal axes use the smaller of the x and z half sizes.
            float halfUp = Mathf.Min(shellHalfSize.z, shellHalfSize.x);

            Vector3 mappedPos = shellCenter
                                + projectedPosForward.normalized * Mathf.Clamp(posForwardMagnitude, -(halfUp - radius), halfUp - radius)
                                + projectedPosRight.normalized * Mathf.Clamp(posRightMagnitude, -(halfUp - radius), halfUp - radius)
                                + projectedPosUp.normalized * Mathf.Clamp(posUpMagnitude, -(shellHalfSize.y - radius), shellHalfSize.y - radius);
            Vector3 toMapCenter = (pos - mappedPos);
            clamped = mappedPos + toMapCenter.normalized * radius;
        }
        
        public void ResetCamera()
        {
            ResetCamera(false, ActiveMap.Current.destroyCancellationToken).Forget();
        }

        /// <summary>
        /// Saves the perspective pose if the camera is currently perspective, then moves to the
        /// midpoint of the two shell tops, looking straight down and keeping the current yaw. The
        /// Orthographic state and projection are applied only if the move finished without
        /// cancellation, and a cancelled caller token stops before the ortho size is recomputed.
        /// </summary>
        private async UniTaskVoid ResetCamera(bool smooth, CancellationToken token)
        {
            if (_target == null)
            {
                return;
            }

            if (MainCamera.orthographic == false)
            {
                _savedPosition = _target.position;
                _savedRotation = _target.rotation;
            }

            Vector3 target = (outerShell.TopPoint + innerShell.TopPoint) / 2;
            Vector3 eul = _target.rotation.eulerAngles;
            eul.x = 90;
            var targetRot = Quaternion.Euler(eul);
            bool buffered;
            if (smooth)
            {
                buffered = await SmoothTo(target, targetRot, token);
            }
            else
            {
                buffered = true;
                _target.SetPositionAndRotation(target, targetRot);
            }

            if (token.IsCancellationRequested)
                return;

            if (buffered)
            {
                _modeChangeState = ModeChangeState.Orthographic;
                SetCameraMode(true);
            }

            UpdateOrthoSize();
        }

        /// <summary>
        /// Editor visualization of both shells as line frames with cut corners, plus the pivot
        /// point as a blue sphere when one is set.
        /// </summary>
        public void DrawGizmos()
        {
            DrawShellGizmos(innerShell);
            DrawShellGizmos(outerShell);
            return;

            void DrawShellGizmos(ShellData shell)
            {
                Gizmos.color = Color.white;
                Vector3 center = mapCenter;
                float cornerDistance = shell.CornerDistance;

                if (_currentPivotPoint != null)
                {
                    Gizmos.color = Color.blue;
                    Gizmos.DrawSphere(_currentPivotPoint.Value, 0.1f);
                }

                Vector3 topForRight = center + mapForward * shell.Size.z + mapRight * (shell.Size.x - cornerDistance);
                Vector3 bottomForRight = center - mapForward * shell.Size.z + mapRight * (shell.Size.x - cornerDistance);
                Vector3 topForLeft = center + mapForward * shell.Size.z - mapRight * (shell.Size.x - cornerDistance);
                Vector3 bottomForLeft = center - mapForward * shell.Size.z - mapRight * (shell.Size.x - cornerDistance);

                Vector3 topRightForward = center + mapForward * (shell.Size.z - cornerDistance) + mapRight * shell.Size.x;
                Vector3 bottomRightForward = center - mapForward * (shell.Size.z - cornerDistance) + mapRight * shell.Size.x;
                Vector3 topLeftForward = center + mapForward * (shell.Size.z - cornerDistance) - mapRight * shell.Size.x;
                Vector3 bottomLeftForward = center - mapForward * (shell.Size.z - cornerDistance) - mapRight * shell.Size.x;

                Vector3 tfr = topForRight + mapUp * (shell.Size.y - cornerDistance);
                Vector3 bfr = bottomForRight + mapUp * (shell.Size.y - cornerDistance);
                Vector3 tfl = topForLeft + mapUp * (shell.Size.y - cornerDistance);
                Vector3 bfl = bottomForLeft + mapUp * (shell.Size.y - cornerDistance);
                Vector3 trf = topRightForward + mapUp * (shell.Size.y - cornerDistance);
                Vector3 brf = bottomRightForward + mapUp * (shell.Size.y - cornerDistance);
                Vector3 tlf = topLeftForward + mapUp * (shell.Size.y - cornerDistance);
                Vector3 blf = bottomLeftForward + mapUp * (shell.Size.y - cornerDistance);

                Vector3 top = center + mapUp * shell.Size.y;
                Vector3 topFrontRight = top + mapRight * (shell.Size.x - cornerDistance) + mapForward * (shell.Size.z - cornerDistance);
                Vector3 topFrontLeft = top + mapRight * (shell.Size.x - cornerDistance) - mapForward * (shell.Size.z - cornerDistance);
                Vector3 topBackRight = top - mapRight * (shell.Size.x - cornerDistance) + mapForward * (shell.Size.z - cornerDistance);
                Vector3 topBackLeft = top - mapRight * (shell.Size.x - cornerDistance) - mapForward * (shell.Size.z - cornerDistance);

                Gizmos.DrawLine(topForRight, topRightForward);
                Gizmos.DrawLine(topRightForward, bottomRightForward);
                Gizmos.DrawLine(bottomRightForward, bottomForRight);
                Gizmos.DrawLine(bottomForRight, bottomForLeft);
                Gizmos.DrawLine(bottomForLeft, bottomLeftForward);
                Gizmos.DrawLine(bottomLeftForward, topLeftForward);
                Gizmos.DrawLine(topLeftForward, topForLeft);
                Gizmos.DrawLine(topForLeft, topForRight);
                Gizmos.DrawLine(tfr, trf);
                Gizmos.DrawLine(trf, brf);
                Gizmos.DrawLine(brf, bfr);
                Gizmos.DrawLine(bfr, bfl);
                Gizmos.DrawLine(bfl, blf);
                Gizmos.DrawLine(blf, tlf);
                Gizmos.DrawLine(tlf, tfl);
                Gizmos.DrawLine(tfl, tfr);
                Gizmos.DrawLine(topFrontRight, topFrontLeft);
                Gizmos.DrawLine(topBackLeft, topFrontLeft);
                Gizmos.DrawLine(topBackLeft, topBackRight);
                Gizmos.DrawLine(topFrontRight, topBackRight);

                Gizmos.DrawLine(topForRight, tfr);
                Gizmos.DrawLine(bottomForRight, bfr);
                Gizmos.DrawLine(bottomForLeft, bfl);
                Gizmos.DrawLine(topForLeft, tfl);

                Gizmos.DrawLine(topRightForward, trf);
                Gizmos.DrawLine(bottomRightForward, brf);
                Gizmos.DrawLine(bottomLeftForward, blf);
                Gizmos.DrawLine(topLeftForward, tlf);

                Gizmos.DrawLine(topFrontRight, tfr);
                Gizmos.DrawLine(topFrontLeft, bfr);
                Gizmos.DrawLine(topBackLeft, bfl);
                Gizmos.DrawLine(topBackRight, tfl);
                Gizmos.DrawLine(topFrontRight, trf);
                Gizmos.DrawLine(topFrontLeft, brf);
                Gizmos.DrawLine(topBackLeft, blf);
                Gizmos.DrawLine(topBackRight, tlf);
                Gizmos.color = Color.white;
                Gizmos.DrawWireSphere(ShellData.Center, 0.05f);
            }
        }
    }
}

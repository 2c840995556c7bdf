/*
 * Drives the map camera on a UI client. Awake builds a shell-based camera controller and a map
 * actions manager. The controller is ticked in Update and again after each frame's late update,
 * and the camera position goes out as a signal. When the application mode includes UIClient, an
 * update job ties the camera rig to the map container, and a per-frame loop raycasts the mouse
 * onto the active map and feeds the hit to the controller and the cursor signal. Signals and
 * manager events switch ortho mode, reset heading, lock the map and follow users, and the public
 * Update methods push edited shell settings into the controller.
 */
using System;
using System.Threading;
using _Absorber.App.Follow;
using _Absorber.Core.Config;
using _Absorber.Core.Events.AbsorberUI;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.Input.Abstract;
using _Absorber.Core.Network;
using _Absorber.Core.Singleton;
using _Absorber.Core.User;
using _Absorber.Core.Utility.MathUtils;
using _Absorber.Infrastructure.InputManager.ActionMaps;
using _Absorber.Infrastructure.Managers.Absorber;
using _Absorber.Infrastructure.Managers.AlignmentAdjustment.Rooms;
using _Absorber.Infrastructure.Managers.ViewerState;
using _Absorber.Infrastructure.Maps.ActiveMap;
using _Absorber.Infrastructure.Maps.Extensions;
using _Absorber.Infrastructure.Viewer.InputTypes;
using Cysharp.Threading.Tasks;
using Cysharp.Threading.Tasks.Linq;
using Doozy.Runtime.Signals;
using Microsoft.Extensions.Logging;
using ILogger = Microsoft.Extensions.Logging.ILogger;
using Plugins.Doozy.Runtime.SignalUtility;
using UnityEngine;
using UnityEngine.InputSystem;
using static _Absorber.Infrastructure.Maps.Extensions.ActiveMapExtensions;

namespace _Absorber.AppUI.Map
{
    /// <summary>
    ///     Client only manager for Inputtypes
    /// </summary>
    [AbsLog]
    public class UIClientInputManager : MonoBehaviour
    {
        [SerializeField] private float mapZoomSpeed = 8f;

        [SerializeField] [Range(0f, 1f)] private float mapLerpFactor;

        [Header("CameraShellSettings")] [SerializeField]
        private ShellBasedCameraSettings cameraSettings;

        /// <summary>
        /// Number of frames StartAsync waits before the first ResetView call.
        /// </summary>
        private const int CameraResetDelayFrames = 10;

        private MapActionsManager _mapActionManager;

        /// <summary>
        /// Last map surface point under the mouse. It is overwritten only when a raycast hits a
        /// surface, so it keeps the previous point while the cursor is off the surface.
        /// </summary>
        private Vector3? _lastCalculatedLocationPosition = Vector3.zero;

        private ICameraController _cameraController;
        private Camera _camera;
        /// <summary>
        /// Looks up Camera.main on first use and caches it for later calls.
        /// </summary>
        private Camera MainCamera => _camera ?? (_camera = Camera.main);
        private Transform CameraTransform => MainCamera.transform;

        private Transform _mapTransform;

        private CancellationTokenSource _inputDetectionSource;

        private Transform _locatableGuideTransform;

        /// <summary>
        /// Signal processors for spectator state, heading reset and ortho mode. Their handlers are
        /// attached in OnEnable and detached in OnDisable.
        /// </summary>
        private readonly SignalProcessor<StreamId.User, bool> _spectatorStateChanged = new(StreamId.User.SPECTATOR_STATE);
        private readonly SignalProcessor<StreamId.CommandStream> _resetHeadingProcessor = new(StreamId.CommandStream.RESET_HEADING);
        private readonly SignalProcessor<StreamId.DataStream, bool> _changeOrthoMode = new(StreamId.DataStream.ORTHO_MODE);

        private bool _mapControlsActive;

        /// <summary>
        /// True when the latest raycast hit a map location. It is one of the three conditions
        /// TogglePointer needs before it shows the pointer.
        /// </summary>
        private bool _onMapSurface;

        /// <summary>
        /// Unity calls Awake before OnEnable, so the camera controller exists before OnEnable
        /// subscribes to its ViewModeChanged event.
        /// </summary>
        private void Awake()
        {
            _mapTransform = AbsorberSceneManager.Instance.WorldContainer.transform;

            // Listen for view changes
            UserFollowManager.Instance.ViewChanged += OnViewChanged;

            _cameraController = new ShellBasedCameraController(MainCamera, cameraSettings);
            _mapActionManager = new MapActionsManager(ActiveMap.EventReceiver, _cameraController);

            Logger.Information(this, "Starting UIClient Manager");

            _locatableGuideTransform = new GameObject("_locatableGuideTransform").transform;

            // Starts the post-late-update loop on the object's destroy token, so the loop ends
            // when this component is destroyed.
            _ = PostLateUpdate(destroyCancellationToken);
        }

        private void Start() => StartAsync().Forget();

        private void OnEnable()
        {
            ClientModeStateManager.Instance.ClientModeChanged += OnClientModeChanged;
            _spectatorStateChanged.DataReceived += ToggleMapLockState;
            _cameraController.ViewModeChanged += HandleViewModeChanged;

            _resetHeadingProcessor.PingReceived += ResetHeading;
            _changeOrthoMode.DataReceived += OnViewOrthoModeEvent;
        }


        private void OnDisable()
        {
            ClientModeStateManager.Instance.ClientModeChanged -= OnClientModeChanged;
            _spectatorStateChanged.DataReceived -= ToggleMapLockState;
            _cameraController.ViewModeChanged -= HandleViewModeChanged;

            _resetHeadingProcessor.PingReceived -= ResetHeading;
            _changeOrthoMode.DataReceived -= OnViewOrthoModeEvent;
        }

        private void Update()
        {
            // With no active map, both the controller tick and the camera position signal are
            // skipped.
            if (!ActiveMap.Current)
                return;

            _cameraController?.Update(Time.deltaTime);

            Signal.Send(StreamId.DataStream.CAMERA_POSITION, MainCamera.transform.position);
        }

        private async UniTaskVoid PostLateUpdate(CancellationToken token)
        {
            while (!token.IsCancellationRequested)
            {
                // SuppressCancellationThrow returns cancellation as a result instead of throwing,
                // so the check below ends the loop without an exception.
                await UniTask
                    .NextFrame(PlayerLoopTiming.PostLateUpdate, token)
                    .SuppressCancellationThrow();

                if (token.IsCancellationRequested)
                    return;

                // Calls the controller's FixedUpdate once per rendered frame at PostLateUpdate
                // timing, not on the physics step.
                _cameraController?.FixedUpdate();
            }
        }


        private void OnDestroy()
        {
            _mapActionManager.Dispose();
            CancelInputDetection();

            UserFollowManager.Instance.ViewChanged -= OnViewChanged;
        }


        private async UniTaskVoid StartAsync()
        {
            // Apply additional client related management during playmode
            if (ClientModeStateManager.Instance.CurrentApplication.HasFlag(ApplicationMode.UIClient))
            {
                EnableUIClientControl();

                // Derives an alignment space hash from this device's identifier, then adds one.
                // For example, a hash of 41 becomes 42.
                var spaceHash = ConversionHelper.GetDeterministicHash(SystemInfo.deviceUniqueIdentifier) + 1;
                AlignmentSpaceMembershipManager.Instance.SetAlignmentSpaceHash(spaceHash);
            }

            // After the frame delay the camera is reset. The switch to the main thread means the
            // reset and pointer signals below are sent from Unity's main thread.
            await UniTask.DelayFrame(CameraResetDelayFrames);
            ResetView();
            await UniTask.SwitchToMainThread();
            Signal.Send(StreamId.CommandStream.CAMERA_RESET, false);
            Signal.Send(StreamId.DataStream.SHOW_POINTER, true);
        }


        private void ResetHeading() => _cameraController?.ResetHeading();

        /// <summary>
        /// A user value makes the controller follow that user's camera if one exists; if it
        /// doesn't, the follow target stays as it was. A null user clears the follow camera.
        /// </summary>
        private void OnViewChanged(NetworkedUserStatus? user, RenderTexture renderTexture)
        {
            if (user.HasValue)
            {
                var userCamera = UserFollowManager.Instance.GetUserCamera(user.Value.UserId);
                if (userCamera)
                    _cameraController?.SetFollowCamera(userCamera);
            }
            else
            {
                _cameraController?.SetFollowCamera(null);
            }
        }

        private void HandleViewModeChanged(bool isOrtho)
        {
            AbsorberUIEventHandler.Instance.InvokeEvent(EventUIType.CHANGE_CAMERA_VIEW, isOrtho);
        }

        /// <summary>
        /// Losing focus forces the pointer hidden and regaining it forces it shown. The next
        /// TogglePointer call from the input loop then recomputes the state.
        /// </summary>
        private void OnApplicationFocus(bool hasFocus)
        {
            TogglePointer(hasFocus);
        }

        private void OnDrawGizmosSelected()
        {
            // Gizmos are drawn only in play mode once Awake has created the controller. The
            // current inspector settings are pushed first so the drawing matches them.
            if (!Application.isPlaying || (_cameraController == null)) return;

            // Update the settings in case they've changed in the inspector
            ((ShellBasedCameraController)_cameraController).Settings = cameraSettings;
            ((ShellBasedCameraController)_cameraController).DrawGizmos();
        }

        /// <summary>
        ///     Get Input Position
        /// </summary>
        private async UniTaskVoid DetectInputMovement()
        {
            // Cancels any running loop before starting a new source. The old loop's pending
            // NextFrame await is on the cancelled token, which ends it, so only one loop runs at a
            // time.
            CancelInputDetection();
            CreateControllerSource();

            // Repeats once per frame until CancelInputDetection cancels or nulls the source, or
            // the object is destroyed.
            while (_inputDetectionSource is { IsCancellationRequested: false })
            {
                // Converts the mouse screen position into render-texture space. Without raycaster
                // data the point falls back to (0,0).
                var pos = CanvasToTextureRaycasterData.PrimaryData?.TransformScreenPointToRenderPoint(Mouse.current
                        .position.value)
                    ?? Vector2.zero;

                var hit = CalculateHitPosition(pos);
                // A surface hit updates the stored point and the controller's mouse position. A
                // miss leaves both at their last values.
                if (hit.surface.HasValue)
                {
                    _lastCalculatedLocationPosition = hit.surface.Value;
                    _cameraController?.SetMousePosition(_lastCalculatedLocationPosition.Value);
                    Debug.DrawLine(MainCamera.transform.position, _lastCalculatedLocationPosition.Value, Color.green);
                }

                // A hit with a location value is what counts as being over the map for the
                // pointer.
                _onMapSurface = hit.location.HasValue;

                Signal.Send(StreamId.DataStream.UIClientCursorPoint, hit);
                TogglePointer();

                await UniTask.NextFrame(_inputDetectionSource.Token);
            }
        }

        /// <summary>
        ///     Toggle the system pointer (mouse icon) visibility, can force the change if required
        /// </summary>
        private void TogglePointer(bool? force = null)
        {
            // The && terms bind tighter than ??, so without an override the pointer shows only
            // when pointer status is on, the cursor is over the map and the app has focus. For
            // example, status on and focused but off the map gives false.
            var setState = force ?? ActionMapContainer.Instance.Camera.CameraPointerStatus && _onMapSurface && Application.isFocused;
            Signal.Send(StreamId.DataStream.SHOW_POINTER, setState);
        }

        private MapRaycastResult CalculateHitPosition(Vector2 pos) =>
            ActiveMap.Current.RaycastMapFromCanvasPoint(pos);

        private void CreateControllerSource()
        {
            _inputDetectionSource = new CancellationTokenSource();
            // Ties the source to this object's destruction, so the loop is also cancelled on
            // destroy.
            _inputDetectionSource.RegisterRaiseCancelOnDestroy(this);
        }

        private void CancelInputDetection()
        {
            _inputDetectionSource?.Cancel();
            // Nulling the field makes the loop's pattern check fail even before the cancellation
            // is observed.
            _inputDetectionSource = null;
        }

        private void SetInitialCameraSettings()
        {
            // Sets the near clip plane and field of view each time UI control is enabled, then
            // resets the view with them.
            MainCamera.nearClipPlane = 0.01f;
            MainCamera.fieldOfView = 40f;

            ResetView();
        }

        private void ResetView()
        {
            _cameraController?.ResetCamera();
        }

        private void OnViewOrthoModeEvent(bool state) => _cameraController?.OnViewModeButtonPressed(state);


        private void OnClientModeChanged(ApplicationMode mode)
        {
            Logger.Information(this, $"Changed Client Mode to {mode}");
            // UIClient is checked first, so a mode carrying both the UIClient and ARClient flags
            // enables UI control.
            if (mode.HasFlag(ApplicationMode.UIClient))
            {
                EnableUIClientControl();
            }
            else if (mode.HasFlag(ApplicationMode.ARClient))
            {
                DisableUIClientControl();
            }
            else
            {
                Logger.Information(this, $"No logic for: {mode}");
            }
        }

        private void EnableUIClientControl()
        {
            Logger.Debug(this, "Enabling UIClient Control");

            EnableTransformInherit();
            SetInitialCameraSettings();

            DetectInputMovement().Forget();
        }

        private void DisableUIClientControl()
        {
            Logger.Debug(this, "Disabling UIClient Control");

            DisableTransformInherit();
            // Clears any render texture target so the camera renders to the screen again.
            MainCamera.targetTexture = null;

            CancelInputDetection();
        }

        private void ToggleMapLockState(bool state)
        {
            Logger.Trace(this, $"[UIClientInputManager.ToggleMapLockState] Setting CanRequestMapOwnership to {state}");
            // The spectator-state value directly enables or disables the map actions manager.
            _mapActionManager.IsEnabled = state;
        }

        /// <summary>
        /// Registers an InheritTransform job element, keyed by this component, with the camera's
        /// parent as Child and the map container as Parent. DisableTransformInherit withdraws the
        /// element under the same key.
        /// </summary>
        private void EnableTransformInherit() => JobIt.Runtime.Impl.JobScheduler.UpdateJobScheduler.Register<
            Infrastructure.Jobs.UpdateJobs.InheritTransform,
            Core.Jobs.Structs.InheritTransformJobElement>(
            this,
            new Core.Jobs.Structs.InheritTransformJobElement
            {
                Child = CameraTransform.parent,
                Parent = _mapTransform
            });

        private void DisableTransformInherit() => JobIt.Runtime.Impl.JobScheduler.UpdateJobScheduler.Withdraw<
            Infrastructure.Jobs.UpdateJobs.InheritTransform,
            Core.Jobs.Structs.InheritTransformJobElement>(this);

        /// <summary>
        /// Unity calls OnValidate in the editor when inspector values change. UpdateSettings
        /// ignores the call until Awake has created the controller.
        /// </summary>
        private void OnValidate()
        {
            UpdateSettings();
        }


        /// <summary>
        /// Each public Update method writes the value into the serialized settings, if it sets a
        /// field, and then reassigns the whole settings object to the controller.
        /// </summary>
        public void UpdateOuterShellHeight(float value)
        {
            cameraSettings.outerShell.height = value;
            UpdateSettings();
        }

        public void UpdateOuterShellX(float value)
        {
            cameraSettings.outerShell.size = value;
            UpdateSettings();
        }

        public void UpdateOuterShellY(float value)
        {
            cameraSettings.outerShell.size = value;
            UpdateSettings();
        }

        public void UpdateOuterCurvePercentage(float value)
        {
            UpdateSettings();
        }


        public void UpdateInnerShellHeight(float value)
        {
            cameraSettings.innerShell.height = value;
            UpdateSettings();
        }

        public void UpdateInnerShellX(float value)
        {
            cameraSettings.innerShell.size = value;
            UpdateSettings();
        }

        public void UpdateInnerShellY(float value)
        {
            cameraSettings.innerShell.size = value;
            UpdateSettings();
        }

        public void UpdateInnerCurvePercentage(float value)
        {
            UpdateSettings();
        }

        public void UpdateRotationSpeed(float value)
        {
            cameraSettings.rotationSpeed = value;
            UpdateSettings();
        }

        public void UpdateMapZoomSpeed(float value)
        {
            cameraSettings.mapZoomSpeed = value;
            UpdateSettings();
        }

        public void UpdateMapLerpFactor(float value)
        {
            cameraSettings.mapLerpFactor = value;
            UpdateSettings();
        }

        public void UpdatePositionZoomSpeed(float value)
        {
            cameraSettings.positionZoomSpeed = value;
            UpdateSettings();
        }

        public void UpdateMinOrthographicSize(float value)
        {
            cameraSettings.minOrthographicSize = value;
            UpdateSettings();
        }

        public void UpdateMaxOrthographicSize(float value)
        {
            cameraSettings.maxOrthographicSize = value;
            UpdateSettings();
        }

        public void UpdateFocusSpeed(float value)
        {
            cameraSettings.focusSpeed = value;
            UpdateSettings();
        }

        public void UpdateModeTransitionDuration(float value)
        {
            cameraSettings.modeTransitionDuration = value;
            UpdateSettings();
        }

        public void UpdateZoomInertia(float value)
        {
            UpdateSettings();
        }

        public void UpdateZoomSlowdown(float value)
        {
            UpdateSettings();
        }


        private void UpdateSettings()
        {
            // The type pattern skips the push when the controller is null, for example during
            // OnValidate before Awake has run.
            if (_cameraController is not ShellBasedCameraController controller) return;

            controller.Settings = cameraSettings;
        }


        // Initialization methods
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void OnRuntimeInitializeOnLoadMethod()
        {
            // Runs before scenes load at play start. If a logger was already created, a fresh Lazy
            // makes the next Logger access fetch a new one. With domain reload disabled, static
            // fields keep their values between play sessions.
            if (_loggerLazy.IsValueCreated)
            {
                _loggerLazy = new Lazy<ILogger>(() => ZLog.GetLogger<UIClientInputManager>());
            }
        }

        /// <summary>
        /// The logger is created on first access to Logger and shared by every instance.
        /// </summary>
        private static Lazy<ILogger> _loggerLazy = new(() => ZLog.GetLogger<UIClientInputManager>());
        private static ILogger Logger => _loggerLazy.Value;
    }
}

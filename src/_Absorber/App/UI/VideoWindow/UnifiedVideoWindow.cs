/*
 * Shows one map object's video window, which switches between a live video stream, first-person
 * and third-person camera views rendered to a texture, and a projection mode. Its state is kept in
 * four cached values taken from the owner: stream information, view state, screen rotation and
 * whether the window is open. Button clicks only write the view state, and the views are switched
 * by the handlers subscribed to those values' change events. Awake must run before Initialize, and
 * Initialize before KillableDestroy, which undoes the subscriptions and job registrations. The
 * point-of-view camera starts and stops Cesium camera ticking through signals, tracked by
 * _isSubscribed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using _Absorber.App.MapLocatables.Devices.Gimbal;
using _Absorber.Core.Devices.Messages.MessageStructs;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.Jobs.Extensions.Utils;
using _Absorber.Core.Jobs.Structs;
using _Absorber.Core.Jobs.Utility;
using _Absorber.Core.Maps.Locatable;
using _Absorber.Core.Network.MapLocatable;
using _Absorber.Core.ObjectPool.Abstract;
using _Absorber.Core.Utility;
using _Absorber.Core.Utility.EditorUtilities.SerializeInterface;
using _Absorber.Infrastructure.Jobs.LateUpdateJobs;
using _Absorber.Infrastructure.Managers.MapLocatables.Devices.Universal;
using _Absorber.Infrastructure.Managers.MapLocatables.Locatable;
using _Absorber.Infrastructure.Managers.Network.MapLocatable;
using _Absorber.Infrastructure.Managers.Network.Utility;
using _Absorber.Infrastructure.Utility.VideoStream;
using _Absorber.Infrastructure.Utility.VideoStream.Abstract;
using _Absorber.Infrastructure.Visual;
using _Absorber.Infrastructure.Visual.Abstractions;
using Cysharp.Threading.Tasks;
using Doozy.Runtime.Signals;
using JobIt.Runtime.Impl.JobScheduler;
using Microsoft.Extensions.Logging;
using UnityEngine;
using StreamId = Doozy.Runtime.Signals.StreamId;

namespace _Absorber.App.UI.VideoWindow
{
    [AbsLog]
    public partial class UnifiedVideoWindow : MonoBehaviour, IKillableComponent
    {
        [SerializeField] private Transform _renderCanvas;
        /// <summary>
        /// Each of these four buttons is mapped in Awake to the view state of the same name.
        /// </summary>
        [SerializeField] private InterfaceReference<IGenericButton> _liveVideoButton;
        [SerializeField] private InterfaceReference<IGenericButton> _firstPersonButton;
        [SerializeField] private InterfaceReference<IGenericButton> _thirdPersonButton;
        [SerializeField] private InterfaceReference<IGenericButton> _projectionButton;
        [SerializeField] private InterfaceReference<IVideoStreamPlayer> _player;
        /// <summary>
        /// Renders into the per-instance texture made in InitializePointOfView, placed at the
        /// blueprint's first- or third-person anchor.
        /// </summary>
        [SerializeField] private Camera _povCamera;
        [SerializeField] private Transform _povCameraPivot;
        [SerializeField] private MaterialTextureController _textureController;
        /// <summary>
        /// Its rotation is the shared screen rotation; it is active only while a first- or
        /// third-person view is on.
        /// </summary>
        [SerializeField] private GameObject _povPlayer;
        [SerializeField] private GameObject _videoWindowHolder;
        [SerializeField] private LoadTextureForFov textureLoader;
        /// <summary>
        /// Enabled only while a first- or third-person view is on, and disabled by the toggles
        /// otherwise.
        /// </summary>
        [SerializeField] private MonoBehaviour screenMovementController;

        [SerializeField] private float _firstPersonMinimalHeight = 1f;
        [SerializeField] private float _thirdPersonMinimalHeight = 1f;
        /// <summary>
        /// Applied to the camera when the matching view is turned on.
        /// </summary>
        [SerializeField] private float _firstPersonFieldOfView = 90f;
        [SerializeField] private float _thirdPersonFieldOfView = 60f;
        
        /// <summary>
        /// Seconds used as the divisor for the slerp fraction; at 0.2 and about 0.0167 s per frame
        /// the fraction reaches 1 after roughly 12 frames.
        /// </summary>
        [SerializeField] private float _recenterDuration = 0.2f;
        /// <summary>
        /// Compared with Quaternion.Angle, so it is in degrees.
        /// </summary>
        [SerializeField] private float _recenterSnapThreshold = 0.01f;

        /// <summary>
        /// These four are shared per owner, null before Initialize and set back to null by
        /// KillableDestroy.
        /// </summary>
        [NonSerialized] private CachedValue<UnifiedVideoState> _currentState;
        [NonSerialized] private CachedValue<VideoWindowState> _currentMenuState;
        [NonSerialized] private CachedValue<NetworkVideoStreamInformation> _currentData;
        [NonSerialized] private CachedValue<PovScreenRotation> _currentRotation;

        /// <summary>
        /// Both lookups have the same four keys and no entry for None, which ChangeViewState relies
        /// on when it indexes by state.
        /// </summary>
        [NonSerialized] private Dictionary<UnifiedVideoStates, IGenericButton> _buttonLookup;
        [NonSerialized] private Dictionary<UnifiedVideoStates, Action<bool>> _toggleStatesActions;
        /// <summary>
        /// Kept as the template whose size, format and sampling settings the instance texture
        /// copies.
        /// </summary>
        [NonSerialized] private RenderTexture _originalPOVRenderTexture;
        [NonSerialized] private RenderTexture _instancePOVRenderTexture;
        /// <summary>
        /// Makes ShowVideoWindow and HideVideoWindow do nothing when the window is already in the
        /// requested state.
        /// </summary>
        [NonSerialized] private bool _isOpen;
        /// <summary>
        /// Set when a first- or third-person view sends the start-tick signal; OnEnable and
        /// OnDisable resend start or end only while it is set.
        /// </summary>
        [NonSerialized] private bool _isSubscribed;
        [NonSerialized] private bool _hasProjection;
        
        /// <summary>
        /// Replaced on every recenter, so starting a new recenter cancels the one still running.
        /// </summary>
        [NonSerialized] private CancellationTokenSource _recenterTokenSource = new CancellationTokenSource();

        private UniversalMapLocatable Owner { get; set; }



        /// <summary>
        /// Builds the state lookups, hides the window and records the camera's original target
        /// texture before anything replaces it.
        /// </summary>
        private void Awake()
        {
            _buttonLookup = new Dictionary<UnifiedVideoStates, IGenericButton>
            {
                { UnifiedVideoStates.LiveVideo, _liveVideoButton.Value },
                { UnifiedVideoStates.FirstPerson, _firstPersonButton.Value },
                { UnifiedVideoStates.ThirdPerson, _thirdPersonButton.Value },
                { UnifiedVideoStates.Projection, _projectionButton.Value },
            };

            // The click argument is discarded; every button goes through ButtonSetState so the
            // change is written to the shared view state.
            _liveVideoButton.Value.OnButtonClick += _ => ButtonSetState(UnifiedVideoStates.LiveVideo);
            _firstPersonButton.Value.OnButtonClick += _ => ButtonSetState(UnifiedVideoStates.FirstPerson);
            _thirdPersonButton.Value.OnButtonClick += _ => ButtonSetState(UnifiedVideoStates.ThirdPerson);
            _projectionButton.Value.OnButtonClick += _ => ButtonSetState(UnifiedVideoStates.Projection);

            _toggleStatesActions = new Dictionary<UnifiedVideoStates, Action<bool>>()
            {
                {UnifiedVideoStates.LiveVideo, ToggleLiveVideo},
                {UnifiedVideoStates.FirstPerson, ToggleFirstPerson},
                {UnifiedVideoStates.ThirdPerson, ToggleThirdPerson},
                {UnifiedVideoStates.Projection, ToggleProjection},
            };
            
            _videoWindowHolder.gameObject.SetActive(false);
            _isOpen = false;

            // Must be read here, before InitializePointOfView points the camera at the cloned
            // texture.
            _originalPOVRenderTexture = _povCamera.targetTexture;

            _povCamera.nearClipPlane = 0.00001f;
            _povCamera.farClipPlane = 3f;
            // Detaching the pivot makes it a root object, so its world pose comes only from the
            // position and rotation jobs registered in InitializePointOfView.
            _povCameraPivot.transform.parent = null;
        }
        /// <summary>
        /// Reactivates the pivot and resumes camera ticking if a view was ticking when the
        /// component was disabled.
        /// </summary>
        private void OnEnable()
        {
            _povCameraPivot.gameObject.SetActive(true);
            if (_isSubscribed)
            {
                Signal.Send(StreamId.Cesium.CesiumCameraStartTick, _povCamera);
            }
        }
        private void OnDisable()
        {
            _povCameraPivot.gameObject.SetActive(false);
            _player.Value.HidePlayer();
            if (_isSubscribed)
            {
                Signal.Send(StreamId.Cesium.CesiumCameraEndTick, _povCamera);
            }
        }

        /// <summary>
        /// Requires Initialize to have run, since Owner and the instance texture are used without
        /// null checks.
        /// </summary>
        public void KillableDestroy()
        {
            // Removes both jobs registered on the pivot and the rotation job that
            // StartMatchRotation registers against this component.
            _povCameraPivot.Withdraw<MatchPositionJob, MatchPositionJobElement>();
            _povCameraPivot.Withdraw<MatchRotationJob, MatchRotationJobElement>();
            this.Withdraw<MatchRotationJob, MatchRotationJobElement>();

            if (_currentData != null)
            {
                _currentData.OnValueChanged -= SetStreamInformation;
                _currentData = null;
            }

            if (_currentState != null)
            {
                _currentState.OnValueChanged -= ChangeViewStateReceived;
                _currentState = null;
            }
            
            if (_currentRotation != null)
            {
                _currentRotation.OnValueChanged -= MatchRotationData;
                _currentRotation = null;
            }
            
            if (_currentMenuState != null)
            {
                _currentMenuState.OnValueChanged -= MatchMenuState;
                _currentMenuState = null;
            }
            
            Owner.LocatableProperties.OnPropertiesUpdated -= OnPropertiesUpdated;

            _recenterTokenSource?.Cancel();
            _instancePOVRenderTexture.Release();
            if(_isSubscribed)
            {
                Signal.Send(StreamId.Cesium.CesiumCameraEndTick, _povCamera);
            }
            
            // Cleared before HideVideoWindow so the toggles it calls return early instead of
            // sending the end-tick signal a second time.
            _isSubscribed = false;
            _hasProjection = false;

            HideVideoWindow();
        }

        /// <summary>
        /// Takes the owner's cached values, applies their current contents, then subscribes so
        /// later changes arrive as events.
        /// </summary>
        public void Initialize(UniversalMapLocatable newOwner)
        {
            Owner = newOwner;
            _isSubscribed = false;
            
            _currentData = Owner.GetOrCreateMapLocatableCachedValue<NetworkVideoStreamInformation>();
            _currentState = Owner.GetOrCreateMapLocatableCachedValue<UnifiedVideoState>();
            _currentRotation = Owner.GetOrCreateMapLocatableCachedValue<PovScreenRotation>();
            _currentMenuState = Owner.GetOrCreateMapLocatableCachedValue<VideoWindowState>();
            
            // With no known stream URI the live video button stays disabled until stream
            // information arrives.
            if (_currentData.LastKnownValue.VideoStreamUri != null)
            {
                SetStreamInformation(_currentData.LastKnownValue);
            }
            else
            {
                _liveVideoButton.Value.Disable();
            }

            // The cached values are applied once before subscribing, so the current shared state
            // is shown straight away. Later changes then arrive through the events. The view state
            // is followed before the menu state is applied, since opening the window with no view
            // chosen picks one by writing the view state.
            InitializePointOfView();
            MatchRotationData(_currentRotation.LastKnownValue);
            ChangeViewStateReceived(_currentState.LastKnownValue);
            _currentState.OnValueChanged += ChangeViewStateReceived;
            MatchMenuState(_currentMenuState.LastKnownValue);
            
            _currentData.OnValueChanged += SetStreamInformation;
            _currentRotation.OnValueChanged += MatchRotationData;
            _currentMenuState.OnValueChanged += MatchMenuState;
            
            Owner.LocatableProperties.OnPropertiesUpdated += OnPropertiesUpdated;
            // Called once here so a video stream property already on the owner is copied into the
            // stream information.
            OnPropertiesUpdated();

            // Projection is offered only when a blueprint component's exact type is
            // GimbalDeviceComponent; a subclass does not match because GetType is compared.
            if (Owner.baseBlueprint.components.All(x => x.GetType() != typeof(GimbalDeviceComponent)))
            {
                _projectionButton.Value.Disable();
            }
            else
            {
                _hasProjection = true;
            }
        }

        /// <summary>
        /// Copies the owner's video stream URL into the shared stream information; with no such
        /// property the stored value is left unchanged.
        /// </summary>
        private void OnPropertiesUpdated()
        {
            if (!Owner.LocatableProperties.TryGetValueOfProperty(out MapLocatableVideoStreamProperty property) || property == null)
            {
                return;
            }

            // The new value carries only the URI, so any other fields start from their defaults.
            var setter = new NetworkVideoStreamInformation
            {
                VideoStreamUri = property.VideoUrl,
            };

            // Guards the case where KillableDestroy has already cleared the cached values.
            if (_currentData != null)
            {
                _currentData.LastKnownValue = setter;
            }
        }

        /// <summary>
        /// With no view chosen yet, picks live video when a URI is known and first person
        /// otherwise; a stored choice is re-applied instead.
        /// </summary>
        private void ShowVideoWindow()
        {
            if (_isOpen) { return; }

            _isOpen = true;

            if (_currentState is { LastKnownValue.state: UnifiedVideoStates.None })
            {
                if (_currentData is { LastKnownValue.VideoStreamUri: not null })
                {
                    ButtonSetState(UnifiedVideoStates.LiveVideo);
                    // Turns off the first-person parts, namely the POV player, the movement
                    // controller and camera ticking, so only the video is shown.
                    ToggleFirstPerson(false);
                }
                else
                {
                    _liveVideoButton.Value.Disable();
                    ButtonSetState(UnifiedVideoStates.FirstPerson);                    
                }
            }
            else if (_currentState is { LastKnownValue.state: UnifiedVideoStates.LiveVideo })
            {
                ToggleLiveVideo(true);
            }
            else
            {
                // Re-runs the full switch so buttons and toggles match the stored state; if the
                // view state is missing this falls back to None, which leaves every non-live mode
                // off.
                ChangeViewState(_currentState?.LastKnownValue.state ?? UnifiedVideoStates.None);
            }

            _videoWindowHolder.gameObject.SetActive(true);
        }

        /// <summary>
        /// Turns off every mode after hiding the holder, so reopening starts from a known state.
        /// </summary>
        private void HideVideoWindow()
        {
            if (!_isOpen) { return; }

            _isOpen = false;
            _videoWindowHolder.gameObject.SetActive(false);

            ToggleLiveVideo(false);
            ToggleFirstPerson(false);
            ToggleThirdPerson(false);
            ToggleProjection(false);
        }

        /// <summary>
        /// Requests network ownership if the owner has an ownership manager, then makes the render
        /// container follow the POV player's rotation while the screen is being moved.
        /// </summary>
        public void OnStartMovement(MonoBehaviour activatingComponent)
        {
            Owner.TryGetMapLocatableComponent(out NetworkObjectOwnershipManager networkObjectOwnershipManager);
            networkObjectOwnershipManager?.RequestOwnership(this, false);

            StartMatchRotation(_povPlayer.transform, Owner.RenderContainer.transform);
        }

        /// <summary>
        /// Returns ownership and reverses the rotation link so the POV player follows the render
        /// container again, then starts the recenter.
        /// </summary>
        public void OnEndMovement(MonoBehaviour activatingComponent)
        {
            Owner.TryGetMapLocatableComponent(out NetworkObjectOwnershipManager networkObjectOwnershipManager);
            networkObjectOwnershipManager?.ReturnOwnership(this);

            StartMatchRotation(Owner.RenderContainer.transform, _povPlayer.transform);

            OnEndMovementAsync(activatingComponent).Forget();
        }
        
        /// <summary>
        /// Clones the render texture once per instance, so repeated calls reuse the same clone.
        /// </summary>
        private void InitializePointOfView()
        {
            if (_instancePOVRenderTexture == null)
            {
                // Clone the original render texture with the same properties.
                _instancePOVRenderTexture = new RenderTexture(
                    _originalPOVRenderTexture.width,
                    _originalPOVRenderTexture.height,
                    _originalPOVRenderTexture.depth,
                    _originalPOVRenderTexture.graphicsFormat)
                {
                    antiAliasing = _originalPOVRenderTexture.antiAliasing,
                    filterMode = _originalPOVRenderTexture.filterMode,
                    wrapMode = _originalPOVRenderTexture.wrapMode,
                    useMipMap = _originalPOVRenderTexture.useMipMap,
                    autoGenerateMips = _originalPOVRenderTexture.autoGenerateMips,
                    anisoLevel = _originalPOVRenderTexture.anisoLevel,
                };
            }
            
            // The pivot follows the render container's position each frame.
            var positionJobElement = new MatchPositionJobElement
            {
                setter = Owner.RenderContainer.transform,
                mover = _povCameraPivot,
            };
            _povCameraPivot.Register<MatchPositionJob, MatchPositionJobElement>(positionJobElement);
            
            // The pivot's world rotation follows the POV player, so turning the screen turns the
            // camera.
            var rotationJobElement = new MatchRotationJobElement
            {
                parent = _povPlayer.transform,
                child = _povCameraPivot.transform,
                isLocal = false,
            };
            _povCameraPivot.Register<MatchRotationJob, MatchRotationJobElement>(rotationJobElement);

            // Starts with the model driving the screen; OnStartMovement swaps this direction while
            // moving.
            StartMatchRotation(Owner.RenderContainer.transform, _povPlayer.transform);
            
            SetRenderTexture(_instancePOVRenderTexture);
        }
        
        /// <summary>
        /// Does nothing for UniversalDevice owners; the job is registered against this component,
        /// which is what KillableDestroy's this.Withdraw removes.
        /// </summary>
        private void StartMatchRotation(Transform setter, Transform follower)
        {
            if (Owner is not UniversalDevice)
            {
                var rotationJobElement = new MatchRotationJobElement
                {
                    parent = setter,
                    child = follower,
                    isLocal = false,
                    axis = ZeroedAxis.X,
                };
                this.Register<MatchRotationJob, MatchRotationJobElement>(rotationJobElement);
            }
        }

        /// <summary>
        /// Clicking the active view writes nothing and only sets its button toggled again; any
        /// other view is written as a modified copy tagged with the owner's instance guid.
        /// </summary>
        private void ButtonSetState(UnifiedVideoStates value)
        {
            if (value == _currentState.LastKnownValue.state)
            {
                _buttonLookup[value].IsToggled = true;
                return;
            }
            
            var setter = _currentState.LastKnownValue;
            setter.state = value;
            setter.instanceGuid = Owner.InstanceGuid;
            _currentState.LastKnownValue = setter;
        }

        /// <summary>
        /// Both showing and hiding the player end POV camera ticking if it is running, so live
        /// video and a ticking POV camera are not left on together.
        /// </summary>
        private void ToggleLiveVideo(bool state)
        {
            if (state) { _player.Value.ShowPlayer(); }
            else { _player.Value.HidePlayer(); }
            
            if (!_isSubscribed) { return; }
            
            _isSubscribed = false;
            Signal.Send(StreamId.Cesium.CesiumCameraEndTick, _povCamera);
        }

        /// <summary>
        /// On true, hides live video, moves the camera to the first-person anchor and sends the
        /// start-tick signal only if it is not already ticking.
        /// </summary>
        private void ToggleFirstPerson(bool state)
        {
            _povPlayer.gameObject.SetActive(state);
            screenMovementController.enabled = state;

            if (state)
            {
                ToggleLiveVideo(false);

                var setter = Owner.baseBlueprint.ModelData.POVAnchors.firstPerson;
                _povCamera.transform.localPosition = setter;
                _povCamera.fieldOfView = _firstPersonFieldOfView;

                if (_isSubscribed) { return; }

                Signal.Send(StreamId.Cesium.CesiumCameraStartTick, _povCamera);
                _isSubscribed = true;
            }
            else
            {
                if (!_isSubscribed) { return; }

                Signal.Send(StreamId.Cesium.CesiumCameraEndTick, _povCamera);
                _isSubscribed = false;
            }
        }

        /// <summary>
        /// Same as ToggleFirstPerson but with the third-person anchor and field of view.
        /// </summary>
        private void ToggleThirdPerson(bool state)
        {
            _povPlayer.gameObject.SetActive(state);
            screenMovementController.enabled = state;

            if (state)
            {
                ToggleLiveVideo(false);

                var setter = Owner.baseBlueprint.ModelData.POVAnchors.thirdPerson;
                _povCamera.transform.localPosition = setter;
                _povCamera.fieldOfView = _thirdPersonFieldOfView;

                if (_isSubscribed) { return; }

                Signal.Send(StreamId.Cesium.CesiumCameraStartTick, _povCamera);
                _isSubscribed = true;
            }
            else
            {
                if (!_isSubscribed) { return; }

                Signal.Send(StreamId.Cesium.CesiumCameraEndTick, _povCamera);
            }
        }

        /// <summary>
        /// Turning projection on also shows live video and selects the owner for projection;
        /// turning it off clears the texture and sends a null selection.
        /// </summary>
        private void ToggleProjection(bool state)
        {
            if (state)
            {
                ToggleLiveVideo(true);
                textureLoader.LoadTexture();
                Signal.Send(StreamId.MapLocatables.SelectMapLocatableProjection, (IMapLocatable)Owner);
            }
            else
            {
                textureLoader.ClearTexture();
                Signal.Send(StreamId.MapLocatables.SelectMapLocatableProjection, (IMapLocatable)null);
            }
        }

        private void MatchMenuState(VideoWindowState state)
        {
            if (state.videoWindowOpen)
            {
                ShowVideoWindow();
            }
            else
            {
                HideVideoWindow();
            }
        }

        private void SetRenderTexture(RenderTexture renderTexture)
        {
            _povCamera.targetTexture = renderTexture;
            _textureController.SetMaterialTexture(renderTexture);
        }

        /// <summary>
        /// Applies the shared screen rotation to the POV player; SmoothToRotation publishes it at
        /// the end of a recenter.
        /// </summary>
        private void MatchRotationData(PovScreenRotation screenRotation)
        {
            _povPlayer.transform.rotation = screenRotation.rotation;
        }

        private void ChangeViewStateReceived(UnifiedVideoState value)
        {
            ChangeViewState(value.state);
        }

        /// <summary>
        /// Untoggles every other button, turns off every mode except live video, then turns on the
        /// chosen one. For example, switching from Projection to FirstPerson calls the
        /// first-person, third-person and projection toggles with false, then
        /// ToggleFirstPerson(true), which also hides the player. With None every non-live mode
        /// stays off.
        /// </summary>
        private void ChangeViewState(UnifiedVideoStates state)
        {
            foreach (var button in _buttonLookup)
            {
                if (button.Key != state)
                {
                    button.Value.IsToggled = false;
                }
            }

            foreach (var actions in _toggleStatesActions)
            {
                if (actions.Key != UnifiedVideoStates.LiveVideo)
                {
                    actions.Value?.Invoke(false);
                }
            }

            if (state != UnifiedVideoStates.None)
            {
                _buttonLookup[state].IsToggled = true;
                _toggleStatesActions[state].Invoke(true);
            }
        }

        /// <summary>
        /// Enables the live video button and hands the owner and stream information to the player.
        /// </summary>
        private void SetStreamInformation(NetworkVideoStreamInformation streamInformation)
        {
            _liveVideoButton.Value.Enable();

            _player.Value.InitVideoStreamer(Owner);
            _player.Value.SetStreamInformation(streamInformation, true);
        }
        
        /// <summary>
        /// Disables the moving component while it recenters and re-enables it once the smoothing
        /// returns.
        /// </summary>
        private async UniTaskVoid OnEndMovementAsync(MonoBehaviour activatingComponent)
        {
            activatingComponent.enabled = false;

            // If already recentering, cancel the previous one
            _recenterTokenSource.Cancel();
            _recenterTokenSource = new CancellationTokenSource();

            var current = activatingComponent.transform.rotation;
            var euler = current.eulerAngles;
            // Only the z angle is zeroed; for example euler (10, 45, 30) becomes (10, 45, 0),
            // keeping x and y.
            euler.z = 0f;
            var yawOnly = Quaternion.Euler(euler);

            await SmoothToRotation(activatingComponent.transform, yawOnly, _recenterDuration, _recenterSnapThreshold, _recenterTokenSource.Token);
            activatingComponent.enabled = true;
        }

        /// <summary>
        /// Slerps from the starting rotation by elapsed over duration each frame, waiting for end
        /// of frame between steps.
        /// </summary>
        private async UniTask SmoothToRotation(Transform targetTransform, Quaternion target, float duration, float clampThreshold,
            CancellationToken cancellationToken)
        {
            var startRot = targetTransform.rotation;
            var current = startRot;
            var elapsed = 0f;

            // Loops until current and target are no more than the threshold apart, in degrees, or
            // until cancelled. The angle between the rotations is used, so an Euler component that
            // wraps between 0 and 360 does not keep the loop running.
            while (!cancellationToken.IsCancellationRequested && Quaternion.Angle(current, target) > clampThreshold)
            {
                elapsed += Time.deltaTime;
                current = Quaternion.Slerp(startRot, target, elapsed / duration);
                targetTransform.rotation = current;
                await UniTask.WaitForEndOfFrame(this, cancellationToken);
            }

            // When not cancelled, snaps exactly to the target and shares the final rotation
            // through the cached value, tagged with the owner's instance guid.
            if (!cancellationToken.IsCancellationRequested)
            {
                targetTransform.rotation = target;
                _currentRotation.LastKnownValue = new PovScreenRotation
                {
                    rotation = targetTransform.rotation,
                    instanceGuid = Owner.InstanceGuid,
                };
            }
        }
    }
}

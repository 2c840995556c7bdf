/*
 * Networks a player avatar. Owner-writable network variables carry the chosen avatar asset GUID,
 * the pointer and avatar visibility flags, and the pointer and camera positions, which are stored
 * relative to the world container. After spawn the component waits for the alignment-space and
 * content managers, then loads the avatar whose GUID is in the network variable through the
 * content loader, and OnAvatarLoaded binds the loaded IK visuals to the head and hand objects. The
 * owner in Client mode turns its signal input into network values. Every instance follows the
 * pointer flag with a per-frame loop that places the indicator line. Alignment-space membership
 * decides whether another client's avatar is shown, and despawn removes the subscriptions again.
 */
using _Absorber.Core.Config;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.Network.Primatives;
using _Absorber.Core.Network.Utils;
using _Absorber.Core.Singleton;
using _Absorber.Core.Testing;
using _Absorber.Infrastructure.AddressableLoader;
using _Absorber.Infrastructure.Managers.Addressable;
using _Absorber.Infrastructure.Managers.Absorber;
using _Absorber.Infrastructure.Managers.ApplicationSettings;
using _Absorber.Infrastructure.Managers.AlignmentAdjustment.Rooms;
using _Absorber.Infrastructure.Managers.Network;
using _Absorber.Infrastructure.Managers.ViewerState;
using _Absorber.Infrastructure.Maps.Extensions;
using _Absorber.Infrastructure.Network.Avatar.Impl;
using _Absorber.Infrastructure.Visual;
using Cysharp.Threading.Tasks;
using Microsoft.Extensions.Logging;
using ILogger = Microsoft.Extensions.Logging.ILogger;
using Plugins.Doozy.Runtime.SignalUtility;
using System;
using System.Linq;
using System.Threading;
using static Doozy.Runtime.Signals.StreamId;
using Unity.Netcode;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.Events;
using static _Absorber.Infrastructure.Maps.Extensions.ActiveMapExtensions;

namespace _Absorber.Infrastructure.Network.Avatar.Abstract
{
    [AbsLog]
    public class AbsorberAvatarBase : AbsNetworkBehaviour, IAbsorberAvatar
    {
        /// <summary>
        /// A default GUID means no avatar has been chosen yet; OnNetworkSpawnAsync relies on this
        /// to decide whether the owner must pick one.
        /// </summary>
        private readonly NetworkAbsVariable<AddressableGuid> _avatarGuid = new NetworkAbsVariable<AddressableGuid>(default, NetworkVariableReadPermission.Everyone, NetworkVariableWritePermission.Owner);
        private readonly NetworkAbsVariable<bool> _pointerActive = new NetworkAbsVariable<bool>(false, NetworkVariableReadPermission.Everyone, NetworkVariableWritePermission.Owner);
        /// <summary>
        /// Starts true, so an avatar is shown until its owner sends a toggle.
        /// </summary>
        private readonly NetworkAbsVariable<bool> _avatarActive = new NetworkAbsVariable<bool>(true, NetworkVariableReadPermission.Everyone, NetworkVariableWritePermission.Owner);
        /// <summary>
        /// Both positions hold world-container local coordinates, written through
        /// InverseTransformPoint. Each peer turns them back into world space with its own container
        /// transform.
        /// </summary>
        private readonly NetworkAbsVariable<Vector3> _pointerPosition = new NetworkAbsVariable<Vector3>(default, NetworkVariableReadPermission.Everyone, NetworkVariableWritePermission.Owner);
        private readonly NetworkAbsVariable<Vector3> _cameraPosition = new NetworkAbsVariable<Vector3>(default, NetworkVariableReadPermission.Everyone, NetworkVariableWritePermission.Owner);

        /// <summary>
        /// The pointer position signal is only listened to while the owner's pointer toggle is on;
        /// see OnPointerToggle.
        /// </summary>
        private readonly SignalProcessor<DataStream, MapRaycastResult> _pointerPositionSignal = new SignalProcessor<DataStream, MapRaycastResult>(DataStream.PointerPosition);
        private readonly SignalProcessor<DataStream, Vector3> _cameraPositionSignal = new SignalProcessor<DataStream, Vector3>(DataStream.CameraPosition);

        private readonly SignalProcessor<DataStream, bool> _pointerToggleSignal = new SignalProcessor<DataStream, bool>(DataStream.PointerToggle);
        private readonly SignalProcessor<CommandStream, bool> _avatarToggleSignal = new SignalProcessor<CommandStream, bool>(CommandStream.AvatarToggle);

        /// <summary>
        /// Created lazily and replaced in OnRuntimeInitializeOnLoadMethod once a value exists.
        /// </summary>
        private static Lazy<ILogger> _loggerLazy = new(() => ZLog.GetLogger<AbsorberAvatarBase>());
        
        private static ILogger Logger => _loggerLazy.Value;

        [SerializeField] private AbsorberAvatarHead avatarHead;
        [SerializeField] private AbsorberAvatarHand avatarLeftHand;
        [SerializeField] private AbsorberAvatarHand avatarRightHand;

        /// <summary>
        /// Set only by OnAvatarLoaded and cleared by BuildAvatar, so it is null while an avatar
        /// loads and every user checks for null.
        /// </summary>
        private AbsorberAvatarIKControlBase _avatarVisuals;
        [SerializeField] private AddressableContentLoader avatarContentLoader;

        [SerializeField] private AssetReference defaultAvatarReference;
        [SerializeField] private AssetReference uiClientAvatarReference;

        [SerializeField] private DepthMeasuringLine _indicatorLine;
        [SerializeField] private Transform _indicatorOrigin;
        [SerializeField] private Transform _indicatorTarget;

        /// <summary>
        /// Distance the indicator start is pushed from the camera along the pointing direction.
        /// </summary>
        [SerializeField] private float _pointerStartOffset;

        public UnityEvent<bool> OnAvatarOwnershipUpdated = new UnityEvent<bool>();

        public IAbsorberAvatarHead AvatarHead => avatarHead;
        public IAbsorberAvatarHand AvatarLeftHand => avatarLeftHand;
        public IAbsorberAvatarHand AvatarRightHand => avatarRightHand;

        /// <summary>
        /// Cancels the running FollowPointerPoint loop; a new source replaces it each time the
        /// pointer turns on.
        /// </summary>
        private CancellationTokenSource _pointerFollowTaskSource;

        public void Awake()
        {
            // OnDestroy removes both handlers. The ownership handler is only removed when the
            // singleton instance is not null.
            avatarContentLoader.Loaded += OnAvatarLoaded;

            OwnershipStateSingleton.Instance.OnOwnershipUpdated += OnOwnershipUpdated;
        }

        public override void OnDestroy()
        {
            avatarContentLoader.Loaded -= OnAvatarLoaded;
            if (OwnershipStateSingleton.Instance != null)
                OwnershipStateSingleton.Instance.OnOwnershipUpdated -= OnOwnershipUpdated;

            base.OnDestroy();
        }

        public override void OnNetworkSpawn()
        {
            base.OnNetworkSpawn();

            // Not awaited. The despawn token stops its waits if the object despawns first.
            OnNetworkSpawnAsync(despawnCancellationToken).Forget();

            var clientMode = ClientModeStateManager.Instance;
            // Applies the current mode now and again on every later mode change.
            RegisterPointerListener(clientMode.CurrentApplication);
            clientMode.ClientModeChanged += RegisterPointerListener;
        }

        private void RegisterPointerListener(ApplicationMode mode)
        {
            // Only the owning instance in Client mode feeds local input into the network
            // variables. Each add is preceded by a remove, so calls repeated on mode changes do
            // not stack duplicate handlers.
            if(mode.HasFlag(ApplicationMode.Client) && IsOwner)
            {
                _pointerToggleSignal.DataReceived -= OnPointerToggle;
                _cameraPositionSignal.DataReceived -= OnCameraMovement;
                _pointerToggleSignal.DataReceived += OnPointerToggle;
                _cameraPositionSignal.DataReceived += OnCameraMovement;
            }
            
            // These handlers react to replicated values, so every instance registers them, not
            // just the owner.
            _avatarToggleSignal.DataReceived -= OnAvatarVisibleReceived;
            _pointerActive.OnValueChanged -= StartPointerFollow;
            _avatarActive.OnValueChanged -= SetAvatarRenderState;
            _avatarToggleSignal.DataReceived += OnAvatarVisibleReceived;
            _pointerActive.OnValueChanged += StartPointerFollow;
            _avatarActive.OnValueChanged += SetAvatarRenderState;
            // Passing the negated value as the old one gets past the equality check in
            // StartPointerFollow, so the current state is applied at once. For example, a pointer
            // flag of true becomes StartPointerFollow(false, true) and starts the loop.
            StartPointerFollow(!_pointerActive.Value, _pointerActive.Value);
            SetAvatarRenderState(!_avatarActive.Value, _avatarActive.Value);
        }

        private void OnCameraMovement(Vector3 pos)
        {
            // Stores the camera in world-container space, so the value can be rebuilt in
            // UpdatePointerPosition.
            _cameraPosition.Value = AbsorberSceneManager.Instance.WorldContainer.transform
                .InverseTransformPoint(pos);
        }

        /// <summary>
        /// Mirrors RegisterPointerListener and also drops the pointer position handler that
        /// OnPointerToggle may have added.
        /// </summary>
        private void DeregisterPointerListener(ApplicationMode mode)
        {
            if(mode.HasFlag(ApplicationMode.Client) && IsOwner)
            {
                _pointerToggleSignal.DataReceived -= OnPointerToggle;
                _cameraPositionSignal.DataReceived -= OnCameraMovement;
                _pointerPositionSignal.DataReceived -= OnPointerPosition;
            }
            _avatarToggleSignal.DataReceived -= OnAvatarVisibleReceived;
            _pointerActive.OnValueChanged -= StartPointerFollow;
            _avatarActive.OnValueChanged -= SetAvatarRenderState;
            
            // Forces the pointer off, which cancels the loop and hides the line. It also forces
            // the avatar view state to visible.
            StartPointerFollow(true, false);
            SetAvatarRenderState(false, true);
        }

        private void OnPointerPosition(MapRaycastResult hit)
        {
            // Incomplete raycast hits are ignored, so the last networked pointer position is kept.
            if(!hit.surface.HasValue || !hit.location.HasValue) return;

            var position = hit.surface.Value;

            _pointerPosition.Value = AbsorberSceneManager.Instance.WorldContainer.transform
                .InverseTransformPoint(position);
        }

        private void OnPointerToggle(bool value)
        {
            // Writes the replicated flag, whose change handler starts or stops following on every
            // peer. Position updates are only subscribed while the pointer is on.
            _pointerActive.Value = value;
            if(value)
            {
                _pointerPositionSignal.DataReceived += OnPointerPosition;
            }
            else
            {
                _pointerPositionSignal.DataReceived -= OnPointerPosition;
            }
        }

        /// <summary>
        /// Its signature matches the network variable's change callback (old, new). Equal values do
        /// nothing.
        /// </summary>
        private void StartPointerFollow(bool oldValue, bool value)
        {
            if(oldValue == value) return;

            if(value)
            {
                // Any earlier loop is cancelled first, so at most one follow loop runs per
                // instance.
                _pointerFollowTaskSource?.Cancel();
                _pointerFollowTaskSource = new CancellationTokenSource();
                FollowPointerPoint(_pointerFollowTaskSource.Token).Forget();
            }
            else
            {
                _pointerFollowTaskSource?.Cancel();
                _indicatorLine.gameObject.SetActive(false);
            }
        }

        private void SetAvatarRenderState(bool previousValue, bool newValue)
        {
            // Does nothing until visuals are loaded; OnAvatarLoaded applies the current value
            // afterwards.
            _avatarVisuals?.SetAvatarViewState(newValue);
        }

        private void OnAvatarVisibleReceived(bool state)
        {
            // The variable only accepts writes from the owner, so other instances ignore the
            // command.
            if (!IsOwner) return;
            
            _avatarActive.Value = state;
        }

        private async UniTaskVoid OnNetworkSpawnAsync(CancellationToken token)
        {
            // Both waits use the despawn token. The later IsCancellationRequested check skips all
            // setup if cancellation arrives after the waits finish.
            await UniTask.WaitUntil(static () => AlignmentSpaceMembershipManager.Instance != null
                                                 && AlignmentSpaceMembershipManager.Instance.IsSpawned,
                cancellationToken: token);
            await UniTask.WaitUntil(static () => ContentManager.IsInitialized, cancellationToken: token);
            if (!token.IsCancellationRequested)
            {
                _avatarGuid.OnValueChanged += UpdateAvatarFromNet;
                // A non-default GUID has already been set, for example by the owner before this
                // peer spawned. The value-changed handler would not fire for it, so the avatar is
                // built directly; the previous-GUID argument is unused.
                if (!_avatarGuid.Value.Equals(default(AddressableGuid)))
                {
                    // earliest point at which our avatar exists, update our avatar to be what it was
                    UpdateAvatarFromNet((AddressableGuid)defaultAvatarReference, _avatarGuid.Value);
                }
                else if (IsOwner)
                {
                    // The owner picks the UI client avatar in Client mode and the default avatar
                    // otherwise. The write raises OnValueChanged, which loads it through
                    // UpdateAvatarFromNet.
                    _avatarGuid.Value = (AddressableGuid)(ApplicationSettingsManager.Instance.ApplicationMode.HasFlag(ApplicationMode.Client)
                        ? uiClientAvatarReference
                        : defaultAvatarReference);
                }

                // set visuals based on alignment space
                AlignmentSpaceMembershipManager.Instance.onMembershipUpdatedEvent.AddListener(OnAlignmentSpaceUpdated);
                // Applies the current membership at once rather than waiting for the next
                // membership event.
                OnAlignmentSpaceUpdated();
            }
        }

        public override void OnNetworkDespawn()
        {
            base.OnNetworkDespawn();
            if (AlignmentSpaceMembershipManager.Instance != null)
            {
                AlignmentSpaceMembershipManager.Instance.onMembershipUpdatedEvent.RemoveListener(OnAlignmentSpaceUpdated);
            }

            // If no avatar ever loaded, the visuals are skipped, but the client-mode handler is
            // still removed and DeregisterPointerListener still runs.
            if (_avatarVisuals != null)
            {
                _avatarVisuals.IkActive = false;
                _avatarVisuals.gameObject.SetActive(false);
            }
            
            // The mode handler is removed before deregistering, using the mode current at despawn.
            ClientModeStateManager.Instance.ClientModeChanged -= RegisterPointerListener;
            DeregisterPointerListener(ClientModeStateManager.Instance.CurrentApplication);
        }

        private void OnAlignmentSpaceUpdated()
        {
            // Only avatars owned by other clients have their visibility driven by alignment space.
            if (IsOwner) return;
            var clientId = OwnerClientId;
            var clientsInSpace = AlignmentSpaceMembershipManager.Instance.GetClientsInAlignmentSpace(AlignmentSpaceMembershipManager.Instance.GetClientAlignmentSpace());
            var clientsInOrigin = AlignmentSpaceMembershipManager.Instance.GetClientsInAlignmentSpace(0);

            // Visible when the owner is among the clients in the space returned by
            // GetClientAlignmentSpace() and not in space 0. For example, an owner in space 3 while
            // that space is 3 is shown; an owner in space 0 is hidden.
            var visibile = clientsInSpace.Contains(clientId) && !clientsInOrigin.Contains(clientId);
            visibile &= !ClientModeStateManager.Instance.CurrentApplication.HasFlag(ApplicationMode.Client)
                          || !IsOwner;
            
            // Unity's object truth test, so a destroyed or not yet loaded visual is skipped.
            if(_avatarVisuals)
                _avatarVisuals.gameObject.SetActive(visibile);
            
            // Hand renderers are forced off exactly when the avatar body is visible, and render
            // again when it is hidden.
            avatarLeftHand.HandRenderer.forceRenderingOff = visibile;
            avatarRightHand.HandRenderer.forceRenderingOff = visibile;
        }

        private void OnOwnershipUpdated(ulong netId, bool hasOwnership)
        {
            // The ownership event fires for any client; only events for this avatar's owner are
            // forwarded.
            if (netId != OwnerClientId)
            {
                return;
            }

            OnAvatarOwnershipUpdated.Invoke(hasOwnership);
        }

        /// <summary>
        /// Runs once per frame until cancelled. NextFrame takes the token, so cancellation also
        /// ends a pending wait.
        /// </summary>
        private async UniTaskVoid FollowPointerPoint(CancellationToken token)
        {
            while(!token.IsCancellationRequested)
            {
                await UniTask.NextFrame(token);
                UpdatePointerPosition();
            }
        }

        private void UpdatePointerPosition()
        {
            // The owning client in Client mode only moves the target to its own pointer and keeps
            // the line hidden.
            if(ClientModeStateManager.Instance.CurrentApplication.HasFlag(ApplicationMode.Client) && IsOwner)
            {
                _indicatorTarget.position = AbsorberSceneManager.Instance.WorldContainer.transform
                    .TransformPoint(_pointerPosition.Value);
                _indicatorLine.gameObject.SetActive(false);
                return;
            }

            var camPos = AbsorberSceneManager.Instance.WorldContainer.transform
                .TransformPoint(_cameraPosition.Value);

            var pointerPos = AbsorberSceneManager.Instance.WorldContainer.transform
                .TransformPoint(_pointerPosition.Value);

            // The line has a fixed length of 10 units from the offset start, whatever the real hit
            // distance. Camera (0,0,0), pointer (0,0,4) and offset 0.5 give origin (0,0,0.5) and
            // target (0,0,10.5). If pointer and camera coincide, the direction is zero and both
            // ends meet.
            var pointDir = (pointerPos - camPos).normalized;

            // apply an offset to the start pos to avoid overlap with the camera
            camPos += pointDir * _pointerStartOffset;
            pointerPos = camPos + pointDir * 10f;

            _indicatorOrigin.position = camPos;
            _indicatorTarget.position = pointerPos;

            // Origin and target are still placed when headless or when no line exists; only
            // rendering is skipped.
            if(PlatformUtils.IsRunningHeadless || _indicatorLine == null) return;

            _indicatorLine.gameObject.SetActive(true);
            _indicatorLine.SetRendering(true);
        }

        public void SetAvatar(AssetReference newAvatar)
        {
            if(!IsOwner)
                return;
            // The replicated write triggers UpdateAvatarFromNet on every instance, including the
            // owner.
            _avatarGuid.Value = (AddressableGuid)newAvatar;
        }

        private void UpdateAvatarFromNet(AddressableGuid previous, AddressableGuid newGuid)
        {
            // Builds an AssetReference from the GUID's inner value, so each peer loads the same
            // asset.
            BuildAvatar(new AssetReference(newGuid.Value.Value));
        }

        private void OnAvatarLoaded(UnityEngine.ResourceManagement.AsyncOperations.AsyncOperationHandle handle)
        {
            // Handles the content loader's Loaded event and quits early with an error when the
            // result is not a GameObject or has no IK component.
            var avatar = handle.Result as GameObject;
            if (avatar == null)
            {
                Logger.Error(this, $"Loaded content was null, cannot show visual");
                return;
            }

            _avatarVisuals = avatar.GetComponentInChildren<AbsorberAvatarIKControlBase>();
            if (_avatarVisuals == null)
            {
                Logger.Error(this, $"Loaded content did not have a {typeof(AbsorberAvatarIKControlBase)} attached, recheck the asset reference used");
                return;
            }

            // Binds the IK rig to the networked head and hands before IK is turned on.
            _avatarVisuals.SetupAvatar(avatarHead, avatarLeftHand, avatarRightHand);

            _avatarVisuals.IkActive = true;
            _avatarVisuals.gameObject.SetActive(true);

            // Copies each hand's current render state, then follows later changes. The listeners
            // check for null because BuildAvatar clears the visuals during a reload.
            _avatarVisuals.LeftHandActive = avatarLeftHand.CurrentRenderState;
            avatarLeftHand.onRenderStateChange.AddListener(b => { if (_avatarVisuals != null) _avatarVisuals.LeftHandActive = b; });
            _avatarVisuals.RightHandActive = avatarRightHand.CurrentRenderState;
            avatarRightHand.onRenderStateChange.AddListener(b => { if (_avatarVisuals != null) _avatarVisuals.RightHandActive = b; });

            // The owner hides its own body; other peers apply the networked visibility flag.
            if (IsOwner)
            {
                _avatarVisuals.gameObject.SetActive(false);
            }
            else
            {
                SetAvatarRenderState(!_avatarActive.Value, _avatarActive.Value);
            }
            // Membership rules run last and can hide another client's avatar again.
            OnAlignmentSpaceUpdated();
        }

        private void BuildAvatar(AssetReference assetRef)
        {
            // The previous content is disposed and the reference cleared before loading, so
            // callers see null until OnAvatarLoaded runs.
            avatarContentLoader.Dispose();
            _avatarVisuals = null;

            avatarContentLoader.LoadContent(assetRef, avatarContentLoader.transform);
        }

        /// <summary>
        /// These IK setters do nothing while no avatar is loaded.
        /// </summary>
        public void SetHeadIkStatus(bool status)
        {
            if (_avatarVisuals != null)
                _avatarVisuals.HeadActive = status;
        }

        public void SetLeftHandIkStatus(bool status)
        {
            if (_avatarVisuals != null)
                _avatarVisuals.LeftHandActive = status;
        }

        public void SetRightHandIkStatus(bool status)
        {
            if (_avatarVisuals != null)
                _avatarVisuals.RightHandActive = status;
        }
        
        /// <summary>
        /// Runs at subsystem registration, so a play session started without a domain reload does
        /// not reuse a logger created in the previous one.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void OnRuntimeInitializeOnLoadMethod()
        {
            if (_loggerLazy.IsValueCreated)
            {
                _loggerLazy = new Lazy<ILogger>(() => ZLog.GetLogger<AbsorberAvatarBase>());
            }
        }
    }
}

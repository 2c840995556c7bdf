/*
 * Routes pointer and keyboard input to one targeted map locatable at a time: selecting it,
 * dragging it across the map, raising, lowering and rotating it, and copying, pasting or deleting
 * it through the clipboard. SetTargetLocatable is the entry point. It switches the action maps to
 * locatable mode and subscribes to the target's pointer handler and to the locatable action map;
 * ClearTargetAsMain undoes all of this. A hidden object stays selected in the EventSystem while a
 * target is held. When that object loses selection, a check at the end of the frame clears the
 * target unless selection came back. Input edits a guide transform whose pose is copied onto the
 * target's render container.
 */
using System;
using System.Linq;
using System.Threading;
using Cysharp.Threading.Tasks;
using _Absorber.Core.Events;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.Network;
using _Absorber.Core.Network.Primatives;
using _Absorber.Core.ObjectPool.Abstract;
using _Absorber.Core.Services.Camera;
using _Absorber.Core.Singleton;
using _Absorber.Core.Utility.Audio;
using _Absorber.Core.Utility.Enum.Location;
using _Absorber.Core.Utility.MathUtils;
using _Absorber.Infrastructure.InputManager.ActionMaps;
using _Absorber.Infrastructure.InputManager.Handlers;
using _Absorber.Infrastructure.Managers.MapLocatables.Factory.Abstract;
using _Absorber.Infrastructure.Managers.MapLocatables.Devices.Universal;
using _Absorber.Infrastructure.Managers.MapLocatables.Locatable;
using _Absorber.Infrastructure.Managers.SaveAndLoad;
using _Absorber.Infrastructure.Managers.Selection;
using _Absorber.Infrastructure.Maps.ActiveMap;
using _Absorber.Infrastructure.Maps.Extensions;
using _Absorber.Infrastructure.MapLocatables.Grouping;
using _Absorber.Infrastructure.Managers.MapLocatables.Devices.Universal;
using _Absorber.Infrastructure.Utility.Clipboard;
using Doozy.Runtime.Signals;
using Unity.Netcode;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using Vector3 = UnityEngine.Vector3;
using EventType = _Absorber.Core.Events.EventType;
using ILogger = Microsoft.Extensions.Logging.ILogger;

namespace _Absorber.Infrastructure.Managers.MapLocatables.Input
{
    /// <summary>
    /// Holds at most one target in _target; every input handler returns early when it is null.
    /// </summary>
    [AbsLog]
    public class LocatableInputManager : MonoBehaviourSingleton<LocatableInputManager>
    {
        #region Delegate Definitions

        /// <summary>
        /// Raised with no arguments when the hidden event-system object becomes selected.
        /// </summary>
        public delegate void MapLocatableSelected();

        /// <summary>
        /// Raised with no arguments when the hidden event-system object loses selection.
        /// </summary>
        public delegate void MapLocatableDeselected();

        #endregion

        #region Private Fields

        /// <summary>
        /// Name given to the hidden object that stands in as the EventSystem selection while a
        /// locatable is targeted.
        /// </summary>
        private const string EventTargetName = "Map Locatable EventSystem Target";

        /// <summary>
        /// Vertical units per second for one unit of input; input 1 held for 0.1 s raises the
        /// target by 0.05.
        /// </summary>
        [SerializeField] private float elevationSpeed = .5f;
        /// <summary>
        /// Degrees per second for one unit of rotate input; input 1 over a 0.02 s frame turns 2
        /// degrees.
        /// </summary>
        [SerializeField] private float rotationSpeed = 100;

        /// <summary>
        /// Current target; null when nothing is targeted.
        /// </summary>
        private UniversalMapLocatable _target;

        /// <summary>
        /// Kept separately from _target so its subscriptions can still be removed in
        /// ClearEventSubscriptions.
        /// </summary>
        private MapLocatablePointerHandler _handler;
        /// <summary>
        /// Last left-button pointer-down position in render space; used as the grab point when a
        /// drag begins.
        /// </summary>
        private Vector2 _lastClickPosition;
        /// <summary>
        /// Working pose that input edits before it is copied to the target's render container;
        /// created in Awake and destroyed in OnDestroy.
        /// </summary>
        private Transform _locatableGuideTransform;
        private GameObject _eventSystemTarget;
        private BasicPointerHandler _eventSystemEventHandler;

        private LocatablesActionMap _locatableActions;
        private ActionStackActionMap _stackActions;
        /// <summary>
        /// Screen-space offset between the target's projected position and the grab point; null
        /// outside a drag.
        /// </summary>
        private Vector2? _dragStartLocation;
        /// <summary>
        /// While true, SetGuideTransform does not resync the guide from the render container, so
        /// keyboard moves during a drag build on the dragged pose.
        /// </summary>
        private bool _isDragging;
        
        /// <summary>
        /// Cancels the pending end-of-frame deselect check; replaced on each deselect so only the
        /// latest check runs.
        /// </summary>
        private CancellationTokenSource _cts = new();

        /// <summary>
        /// Created lazily; OnRuntimeInitializeOnLoadMethod replaces it so a new play session gets a
        /// new logger.
        /// </summary>
        private static Lazy<ILogger> _loggerLazy = new(() => ZLog.GetLogger<LocatableInputManager>());

        #endregion

        #region Events

        public event MapLocatableSelected OnLocatableSelected;
        public event MapLocatableDeselected OnLocatableDeselected;

        #endregion

        public GameObject UniversalLocatableTarget => _eventSystemTarget;

        private static ILogger Logger => _loggerLazy.Value;

        #region Awake, OnDestroy

        /// <summary>
        /// Needs ActionMapContainer.Instance to exist already, since both action maps are read
        /// here. Copy, paste and delete stay subscribed for the manager's lifetime; move, rotate
        /// and elevation are subscribed only while a target is held.
        /// </summary>
        public override void Awake()
        {
            base.Awake();
            _locatableGuideTransform = new GameObject("_locatableGuideTransform").transform;
            // HideAndDontSave keeps the object out of the hierarchy and scene saves and stops it
            // being unloaded with a scene, so OnDestroy destroys it explicitly.
            _eventSystemTarget = new GameObject(EventTargetName)
            {
                hideFlags = HideFlags.HideAndDontSave
            };

            _eventSystemEventHandler = _eventSystemTarget.AddComponent<BasicPointerHandler>();
            _eventSystemEventHandler.SelectedAction += TriggerSelectEvent;
            _eventSystemEventHandler.DeselectedAction += TriggerDeselectEvent;

            // A second deselect subscriber, which schedules CheckFinalLocatableState.
            _eventSystemEventHandler.DeselectedAction += OnGlobalLocatableDeselected;

            _locatableActions = ActionMapContainer.Instance.Locatables;
            _stackActions = ActionMapContainer.Instance.ActionStack;

            _stackActions.CopyInvoked += CopyActionInvoked;
            _stackActions.PasteInvoked += PasteActionInvoked;
            _stackActions.DeleteInvoked += DeleteActionInvoked;
        }


        /// <summary>
        /// Mirrors Awake by removing the action-map and pointer-handler subscriptions and
        /// destroying both helper objects.
        /// </summary>
        public void OnDestroy()
        {
            _stackActions.CopyInvoked -= CopyActionInvoked;
            _stackActions.PasteInvoked -= PasteActionInvoked;
            _stackActions.DeleteInvoked -= DeleteActionInvoked;

            _eventSystemEventHandler.SelectedAction -= TriggerSelectEvent;
            _eventSystemEventHandler.DeselectedAction -= TriggerDeselectEvent;

            Destroy(_locatableGuideTransform.gameObject);
            Destroy(_eventSystemTarget);
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Makes target the main target and selects it, handling toggles and additive selection on
        /// the way. selectOnly forces additive selection and turns off the toggle-off paths.
        /// </summary>
        public void SetTargetLocatable(UniversalMapLocatable target, bool selectOnly = false)
        {
            var blueprint = target.baseBlueprint;
            // A blueprint that allows no manipulation and forces no bounding box makes the call do
            // nothing. A null blueprint does not match the pattern, so the call continues.
            if (blueprint is {
                    noObjectManip: true, canBeManipulated: false, forceBoundingBox: false
                })
            {
                return;
            }

            // Passed negated as clearSelection: with the modifier held, the SelectionManager keeps
            // its existing selection.
            var addToSelection = _stackActions.ModifierKeyOneStatus || selectOnly;

            if (_target != null)
            {
                // True only for a modifier click, without selectOnly, on an item that is already
                // selected; that case removes the item from the selection.
                var isInSelection = MonoBehaviourSingleton<SelectionManager>.Instance.GetAllSelectedItems()
                    .Contains(target) && _stackActions.ModifierKeyOneStatus && !selectOnly;

                // Clicking the current target again either removes it completely or selects it
                // again. Either way, subscriptions are not duplicated.
                if (_target == target)
                {
                    if (isInSelection)
                    {
                        ClearTargetSelected();
                        ClearTargetAsMain();
                    }
                    else
                    {
                        SetTargetAsSelected(!addToSelection);
                    }

                    return;
                }

                // A modifier click on another selected item only deselects that item. The current
                // target stays main, and the hidden object is reselected so the end-of-frame check
                // keeps it.
                if (isInSelection)
                {
                    MonoBehaviourSingleton<SelectionManager>.Instance.DeselectItem(target);
                    EventSystem.current.SetSelectedGameObject(_eventSystemTarget);

                    return;
                }

                // A plain click on a different target drops the old one from the selection. The
                // EventSystem is left alone because the hidden object is reselected below.
                if (!_stackActions.ModifierKeyOneStatus && !selectOnly)
                {
                    ClearTargetSelected(false);
                }

                ClearTargetAsMain();
            }

            // Hands input from world-map actions to locatable actions; ClearTargetAsMain reverses
            // this.
            ScriptableObjectSingleton<ActionMapContainer>.Instance.SetWorldMapActionState(false);
            ScriptableObjectSingleton<ActionMapContainer>.Instance.SetLocatableActionState(true);

            Doozy.Runtime.Signals.Signal.Send(StreamId.DataStream.GameUIToggleDeviceControlPanel);

            // Resets drag state in case the previous target was replaced during a drag.
            _isDragging = false;
            _dragStartLocation = null;

            _target = target;
            // Lets a killed target clear itself through HandleTargetKilled.
            _target.OnKill += HandleTargetKilled;

            _handler = _target.PointerHandler;
            _handler.PointerDownAction += HandlePointerDown;
            _handler.PointerClickAction += HandlePointerClick;
            _handler.BeginDragAction += HandleBeginDrag;
            _handler.DragAction += HandleDrag;
            _handler.EndDragAction += HandleEndDrag;

            _locatableActions.MoveInvoked += MoveActionInvoked;
            _locatableActions.RotateInvoked += RotateActionInvoked;
            _locatableActions.ElevationInvoked += ElevationActionInvoked;

            // Position comes from ChaserTarget but rotation from the render container.
            // SetGuideTransform later resyncs both from the render container before keyboard edits
            // or a drag.
            _locatableGuideTransform.SetPositionAndRotation(_target.ChaserTarget.transform.position,
                _target.RenderContainer.transform.rotation);

            SetTargetAsSelected(!addToSelection);
        }

        /// <summary>
        /// Reselects the hidden object, which keeps the current target through the end-of-frame
        /// check.
        /// </summary>
        public void SetEventTargetAsActiveTarget()
        {
            EventSystem.current.SetSelectedGameObject(_eventSystemTarget);
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Only the left button records a new position; other buttons keep the previous value.
        /// </summary>
        private void HandlePointerDown(PointerEventData data)
        {
            var position =
                data.button == PointerEventData.InputButton.Left ? GetDataPosition(data) : _lastClickPosition;
            _lastClickPosition = position;
        }

        /// <summary>
        /// Clicks that ended a drag are ignored. Right opens the context options, left reselects,
        /// and middle does nothing. The left click clears the other selections only when neither
        /// modifier key is held.
        /// </summary>
        private void HandlePointerClick(PointerEventData data)
        {
            if (data.dragging)
            {
                return;
            }

            switch (data.button)
            {
                case PointerEventData.InputButton.Right:
                {
                    if (_target != null)
                    {
                        _target.MapLocatableContextOptions.ActivateContextOptionsGroup(_target, null,
                            _target.baseBlueprint.AdditionalContextOptions);
                    }

                    break;
                }

                case PointerEventData.InputButton.Left:
                {
                    var actionStackActionMap = _stackActions;
                    SetTargetAsSelected(actionStackActionMap is
                        { ModifierKeyOneStatus: false, ModifierKeyTwoStatus: false });
                    break;
                }

                case PointerEventData.InputButton.Middle:
                {
                    break;
                }

                default:
                {
                    throw new ArgumentOutOfRangeException();
                }
            }
        }

        /// <summary>
        /// Non-left drags, or targets whose blueprint disallows manipulation, are handed to the
        /// map's event receiver with the target's GameObject. Otherwise the target is put into drag
        /// mode.
        /// </summary>
        private void HandleBeginDrag(PointerEventData data)
        {
            if (_target == null || UnityEngine.Camera.main == null)
            {
                return;
            }

            if (data.button != PointerEventData.InputButton.Left || !_target.baseBlueprint.canBeManipulated)
            {
                ActiveMap.Current.EventReceiver.SwapDragTargetToMap(_target.gameObject, data);
                return;
            }

            ScriptableObjectSingleton<StaticAudioClipLookup>.Instance.PlayClip(AudioClipType.SelectItem1,
                _target.ChaserTarget.transform.position);
            SetGuideTransform();

            // Example: the altitude-adjusted position projects to (400, 300, 50) and the last
            // click was (390, 310); the result is (10, -10, 50). Storing it in the Vector2? field
            // drops z, leaving (10, -10).
            _dragStartLocation = (UnityEngine.Camera.main.WorldToScreenPoint(
                                     ScriptableObjectSingleton<CamHeightData>.Instance.GetJobData()
                                         .WorldPosToAltPos(_target.RenderContainer.transform.position))) -
                                 (Vector3)_lastClickPosition;

            // Set after SetGuideTransform, because that method does nothing while _isDragging is
            // true.
            SetTargetAsMain();
            _isDragging = true;
        }

        /// <summary>
        /// Each left-button drag event raycasts the map at the pointer, adjusted by the drag
        /// offset, and moves the guide and render container to the hit point. Rotation is left
        /// unchanged.
        /// </summary>
        private void HandleDrag(PointerEventData data)
        {
            if (_target == null)
            {
                return;
            }

            if (data.button != PointerEventData.InputButton.Left)
            {
                return;
            }

            var hitPoint = GetHitPosition(data, _dragStartLocation ?? Vector2.zero);

            // A raycast that misses every surface leaves the target where it is.
            if (hitPoint.surface == null)
            {
                return;
            }

            // Targets not bound to ground terrain never sink below their current height. With the
            // guide at y 12, a surface hit at y 5 keeps y 12 with the new x and z, and a hit at y
            // 20 lifts the guide to 20.
            if (_target.baseBlueprint.defaultLocationAuthority != LocationAuthority.GroundTerrain)
            {
                var elevation = Mathf.Max(_locatableGuideTransform.position.y, hitPoint.surface.Value.y);
                _locatableGuideTransform.position =
                    new Vector3(hitPoint.surface.Value.x, elevation, hitPoint.surface.Value.z);
            }
            else
            {
                _locatableGuideTransform.position = hitPoint.surface.Value;
            }

            _target.RenderContainer.transform.SetPositionAndRotation(
                _locatableGuideTransform.position, _locatableGuideTransform.rotation);
        }

        /// <summary>
        /// Drag state is reset before the null check, so it clears even when the target is gone.
        /// </summary>
        private void HandleEndDrag(PointerEventData data)
        {
            _dragStartLocation = null;
            _isDragging = false;

            if (_target == null)
            {
                return;
            }

            ScriptableObjectSingleton<StaticAudioClipLookup>.Instance.PlayClip(AudioClipType.SelectItem2,
                _target.ChaserTarget.transform.position);
            // The guide transform carries the final pose to listeners.
            _target.EventHandler.InvokeEvent(EventType.LocatableWasMoved, _locatableGuideTransform);

            // Checked again because the previous event's listeners may have cleared the target.
            if (_target != null)
            {
                _target.EventHandler.InvokeEvent(EventType.LocatableRotationWasChanged, null);
            }
        }

        /// <summary>
        /// A killed target is removed from the selection and released as main target, which also
        /// unsubscribes its handlers.
        /// </summary>
        private void HandleTargetKilled(IKillable owner)
        {
            ClearTargetSelected();
            ClearTargetAsMain();
        }

        #endregion

        #region Clear Target Methods

        /// <summary>
        /// Publishes the target's final pose, restores world-map input and drops every per-target
        /// subscription and field. The action-map switch runs even with no target, so calling this
        /// is always a full reset.
        /// </summary>
        private void ClearTargetAsMain()
        {
            if (_target != null)
            {
                _target.OnKill -= HandleTargetKilled;

                _target.EventHandler.InvokeEvent(EventType.LocatableWasMoved, _locatableGuideTransform);

                // Checked again because the LocatableWasMoved listeners may have cleared the
                // target.
                if (_target != null)
                {
                    _target.EventHandler.InvokeEvent(EventType.LocatableRotationWasChanged, null);
                }
            }

            ScriptableObjectSingleton<ActionMapContainer>.Instance.SetWorldMapActionState(true);
            ScriptableObjectSingleton<ActionMapContainer>.Instance.SetLocatableActionState(false);

            if (_handler != null)
            {
                ClearEventSubscriptions();
            }

            // Nulled only after ClearEventSubscriptions, which needs _handler to unsubscribe.
            _target = null;
            _handler = null;
            _dragStartLocation = null;
        }

        #endregion

        #region Private Methods

        #region Event Methods

        /// <summary>
        /// Cancels any earlier check before scheduling a new one. Linking to
        /// destroyCancellationToken stops the check if the manager is destroyed first.
        /// </summary>
        private void OnGlobalLocatableDeselected(BaseEventData obj)
        {
            _cts.Cancel();
            _cts.Dispose();
            _cts = CancellationTokenSource.CreateLinkedTokenSource(destroyCancellationToken);
            CheckFinalLocatableState(_cts.Token).Forget();
        }

        /// <summary>
        /// Waits until PostLateUpdate so a reselect made later in the same frame keeps the target.
        /// Clicking another locatable, for example, calls SetSelectedGameObject again.
        /// </summary>
        private async UniTaskVoid CheckFinalLocatableState(CancellationToken token)
        {
            // Cancellation is suppressed rather than thrown, so it is tested on the next line.
            await UniTask.Yield(PlayerLoopTiming.PostLateUpdate, token).SuppressCancellationThrow();
            if (token.IsCancellationRequested)
            {
                return;
            }

            // Reselected within the frame, so the target is kept.
            if (EventSystem.current.currentSelectedGameObject == _eventSystemTarget)
            {
                return;
            }

            ClearTargetAsMain();
        }

        #endregion

        #region Transform Action Callbacks

        /// <summary>
        /// Only movement.y is used, as elevation; x is ignored. Targets bound to ground terrain
        /// cannot change height.
        /// </summary>
        private void MoveActionInvoked(Vector2 movement, InputActionPhase phase)
        {
            if (_target == null)
            {
                return;
            }

            if (_target.baseBlueprint.defaultLocationAuthority == LocationAuthority.GroundTerrain)
            {
                return;
            }

            SetGuideTransform();
            var targetPos = _locatableGuideTransform.position;
            // Example: movement.y 1, elevationSpeed 0.5 and deltaTime 0.02 raise the guide by
            // 0.01.
            targetPos.y += movement.y * elevationSpeed * Time.deltaTime;
            _locatableGuideTransform.position = targetPos;
            UpdateTargetTransform();
        }

        /// <summary>
        /// Works like MoveActionInvoked with a scalar input.
        /// </summary>
        private void ElevationActionInvoked(float movement, InputActionPhase phase)
        {
            if (_target == null)
            {
                return;
            }

            if (_target.baseBlueprint.defaultLocationAuthority == LocationAuthority.GroundTerrain)
            {
                return;
            }

            SetGuideTransform();
            var targetPos = _locatableGuideTransform.position;
            targetPos.y += movement * elevationSpeed * Time.deltaTime;
            _locatableGuideTransform.position = targetPos;
            UpdateTargetTransform();
        }

        /// <summary>
        /// Applies to every location authority, including ground terrain.
        /// </summary>
        private void RotateActionInvoked(float movement, InputActionPhase phase)
        {
            if (_target == null)
            {
                return;
            }

            SetGuideTransform();
            // Transform.Rotate with an axis defaults to self space, so this turns around the
            // guide's own up axis.
            _locatableGuideTransform.Rotate(Vector3.up, movement * rotationSpeed * Time.deltaTime);
            UpdateTargetTransform();
        }

        #endregion

        #region Position Methods

        /// <summary>
        /// Copies the render container's pose into the guide before a keyboard edit, unless a drag
        /// owns the guide.
        /// </summary>
        private void SetGuideTransform()
        {
            if (_target == null || _isDragging)
            {
                return;
            }

            _locatableGuideTransform.SetPositionAndRotation(_target.RenderContainer.transform.position,
                _target.RenderContainer.transform.rotation);
        }

        /// <summary>
        /// Copies the guide's position and rotation onto the target's render container.
        /// </summary>
        private void UpdateTargetTransform()
        {
            if (_target == null)
            {
                return;
            }

            _target.RenderContainer.transform.SetPositionAndRotation(
                _locatableGuideTransform.position, _locatableGuideTransform.rotation);
        }

        #endregion

        #region Modifier Methods
        
        /// <summary>
        /// Runs only in the Performed phase and needs a MapLocatableSaveState on the clipboard.
        /// </summary>
        private void PasteActionInvoked(InputActionPhase phase)
        {
            if (phase != InputActionPhase.Performed)
            {
                return;
            }

            if (AbsClipboard.TryGetData<MapLocatableSaveState>(out var data) == false || data == null)
            {
                Logger.Debug(this, "Tried to paste with no data");
                return;
            }

            PasteLocatable(data.Value);
        }
        
        /// <summary>
        /// Runs only in the Performed phase. UniversalDevice targets are never copied.
        /// </summary>
        private void CopyActionInvoked(InputActionPhase phase)
        {
            if (phase != InputActionPhase.Performed)
            {
                return;
            }

            if (_target == null)
            {
                return;
            }

            var device = _target as UniversalDevice;
            if (device is not null)
            {
                return;
            }
            
            // A grouping also stores its group state. Otherwise stale group state is cleared, so
            // the next paste does not load a plain copy as a group.
            if (_target is LocatableGrouping grouping)
            {
                AbsClipboard.SetData(grouping.GroupingBridge.GetGroupSaveState());
            }
            else
            {
                AbsClipboard.Clear<MapLocatableGroupSaveState>();
            }

            // Stored in both cases; PasteLocatable reads it back as the owner state.
            var saveState = _target.GetSaveState();
            AbsClipboard.SetData(saveState);
        }

        /// <summary>
        /// Places the copied state at the mouse's map location, or at the map center when that
        /// location falls outside the map's bounding box. It then builds either a group or a single
        /// locatable.
        /// </summary>
        private void PasteLocatable(MapLocatableSaveState state)
        {
            var locatablePositionRay =
                ScriptableObjectSingleton<ActionMapContainer>.Instance.GetMousePointerLocation();

            if (locatablePositionRay is not { location: not null })
            {
                Logger.Warning(this, "Could not resolve the world-space position of the mouse to place the pasted locatable!");
                return;
            }

            // we have clipboard data, lets try using it
            var position = (NetworkLocation)locatablePositionRay.Value.location;
            // Used only to place the paste sound.
            var worldPoint = ActiveMap.Current.TransformLatLonAltToWorldPoint(position);

            ScriptableObjectSingleton<StaticAudioClipLookup>.Instance.PlayClip(AudioClipType.AttachDeviceNew,
                worldPoint);

            // check the bounding box for lat/lon correctness
            // if the save data has lat/lon which are out of the current map, pasting
            // would not show the newly loaded locatable, so it is placed at the map center instead.
            if (!ActiveMap.Current.GetMapGeoBoundingBox().Intersects(position))
            {
                Logger.Warning(this, $"Pasted locatable was not in map bounds ({position}), defaulting to center");
                // Keeps the saved altitude and takes only latitude and longitude from the map
                // center. The in-bounds branch takes altitude from the mouse location too.
                var alt = state.locatableInfo.Altitude;
                state.locatableInfo = ActiveMap.Current.GetMapCenterLatLong();
                state.locatableInfo.Altitude = alt;
            }
            else
            {
                state.locatableInfo = position;
            }
            
            // Group data on the clipboard takes over the paste. Its owner becomes the adjusted
            // state, and the grouping manager builds it, so OnPasteBuiltCallback is not used.
            if (AbsClipboard.TryGetData<MapLocatableGroupSaveState>(out var groupData) && groupData.HasValue)
            {
                var groupState = groupData.Value;
                groupState.ownerState = state;
                AbsorberNetworkSingleton<LocatableGroupingManager>.Instance.LoadGroupFromSaveState(groupState);
                return;
            }
            
            Logger.Trace(this, $"Building pasted locatable at {state.locatableInfo}");
            AbsorberNetworkSingleton<MapLocatableFactoryNetworkBridge>.Instance.BuildLocatable(state, OnPasteBuiltCallback);
        }

        /// <summary>
        /// Looks the new locatable up by id and falls back to the component on the network object.
        /// If neither is found, nothing is targeted.
        /// </summary>
        private void OnPasteBuiltCallback(long id, NetworkObjectReference netObj)
        { 
            UniversalMapLocatable support = MonoBehaviourSingleton<MapLocatableManager>.Instance.FindMapLocatableByGuid(id);
            if (support == null)
            {
                if (!netObj.TryGet(out var networkObject))
                {
                    return;
                }

                if (!networkObject.gameObject.TryGetComponent(out support))
                {
                    return;
                }
            }
            // The kill token stops the wait if the locatable is destroyed before it is ready.
            OnPasteBuiltCallbackAsync(support, support.OnKillCancellationToken).Forget();
        }

        private async UniTaskVoid OnPasteBuiltCallbackAsync(UniversalMapLocatable locatable, CancellationToken token)
        {
            // make sure we wait until the locatable is fully built, has a valid lat/lon,
            // and has had two actual frames rendered. This is to prevent citing the default lat/lon
            // raising an error in the geography validation logic.
            await UniTask.WaitUntil(() => locatable.IsFullyBuilt && !locatable.MapCoords.IsDefault(),
                PlayerLoopTiming.Update, token).SuppressCancellationThrow();
            // Waits two more frames after the build condition holds.
            await UniTask.NextFrame(token).SuppressCancellationThrow();
            await UniTask.NextFrame(token).SuppressCancellationThrow();
            
            if (token.IsCancellationRequested)
            {
                return;
            }
            
            Logger.Trace(this, $"Received paste callback. Created locatable is at {locatable.MapCoords}");
            // Passes no selectOnly, so modifier keys held at this moment decide whether the paste
            // is added to the selection.
            SetTargetLocatable(locatable);
        }

        /// <summary>
        /// Plays the removal sound at the render container's position before asking the manager to
        /// destroy the target.
        /// </summary>
        private void DeleteActionInvoked(InputActionPhase obj)
        {
            if (_target == null)
            {
                return;
            }

            ScriptableObjectSingleton<StaticAudioClipLookup>.Instance.PlayClip(AudioClipType.RemoveDevice,
                _target.RenderContainer.transform.position);
            var toDelete = _target;

            MonoBehaviourSingleton<MapLocatableManager>.Instance.DestroyMapLocatable(toDelete);
        }

        #endregion

        #region Cast Methods

        /// <summary>
        /// Vector3.zero converts implicitly to a zero Vector2 offset.
        /// </summary>
        private Vector2 GetDataPosition(PointerEventData data)
        {
            return GetDataPosition(data, Vector3.zero);
        }

        /// <summary>
        /// Without primary raycaster data, this returns (0, 0), so drag raycasts are made from that
        /// point.
        /// </summary>
        private Vector2 GetDataPosition(PointerEventData data, Vector2 offset)
        {
            return CanvasToTextureRaycasterData.PrimaryData == null
                ? Vector2.zero
                : CanvasToTextureRaycasterData.PrimaryData.TransformScreenPointToRenderPoint(data.position, offset);
        }

        /// <summary>
        /// Raycasts the active map from the render-space point; a miss shows up as a null surface.
        /// </summary>
        private ActiveMapExtensions.MapRaycastResult GetHitPosition(PointerEventData data, Vector2 offset)
        {
            return ActiveMap.Current.RaycastMapFromCanvasPoint(GetDataPosition(data, offset));
        }

        #endregion

        #region Select Methods

        /// <summary>
        /// Reselects the hidden object only when it is not already selected, so no extra select or
        /// deselect events are raised.
        /// </summary>
        private void SetTargetAsSelected(bool clearSelection)
        {
            if (_target == null)
            {
                return;
            }

            if (EventSystem.current.currentSelectedGameObject != _eventSystemTarget)
            {
                EventSystem.current.SetSelectedGameObject(_eventSystemTarget);
            }

            MonoBehaviourSingleton<SelectionManager>.Instance.SelectItem(_target, clearSelection);
        }

        /// <summary>
        /// Sends the selected visual state with the guide transform, then a rotation change, to the
        /// target's listeners.
        /// </summary>
        private void SetTargetAsMain()
        {
            if (_target == null)
            {
                return;
            }

            if (EventSystem.current.currentSelectedGameObject != _eventSystemTarget)
            {
                EventSystem.current.SetSelectedGameObject(_eventSystemTarget);
            }

            _target.EventHandler.InvokeEvent(EventType.LocatableSelectedVisualState, _locatableGuideTransform);
            _target.EventHandler.InvokeEvent(EventType.LocatableRotationWasChanged, null);
        }

        /// <summary>
        /// Removes the target from the selection. If other map locatables stay selected, the hidden
        /// object stays selected. Otherwise the EventSystem selection is cleared, which fires the
        /// deselect path and then ClearTargetAsMain at the end of the frame.
        /// </summary>
        private void ClearTargetSelected(bool clearEventSystem = true)
        {
            if (_target == null)
            {
                return;
            }

            MonoBehaviourSingleton<SelectionManager>.Instance.DeselectItem(_target);

            if (!clearEventSystem)
            {
                return;
            }

            if (MonoBehaviourSingleton<SelectionManager>.Instance.GetAllSelectedItems()
                .Any(x => x is UniversalMapLocatable))
            {
                if (EventSystem.current.currentSelectedGameObject != _eventSystemTarget)
                {
                    EventSystem.current.SetSelectedGameObject(_eventSystemTarget);
                }

                return;
            }

            EventSystem.current.SetSelectedGameObject(null);
        }

        #endregion

        #region Unsubscribe Methods

        /// <summary>
        /// Removes the pointer-handler and locatable-action subscriptions added in
        /// SetTargetLocatable.
        /// </summary>
        private void ClearEventSubscriptions()
        {
            if (_handler == null)
            {
                return;
            }

            _handler.PointerDownAction -= HandlePointerDown;
            _handler.PointerClickAction -= HandlePointerClick;
            _handler.BeginDragAction -= HandleBeginDrag;
            _handler.DragAction -= HandleDrag;
            _handler.EndDragAction -= HandleEndDrag;

            _locatableActions.MoveInvoked -= MoveActionInvoked;
            _locatableActions.ElevationInvoked -= ElevationActionInvoked;
            _locatableActions.RotateInvoked -= RotateActionInvoked;
        }

        #endregion

        #region Event Triggers

        /// <summary>
        /// Relays the hidden object's selection to OnLocatableSelected subscribers.
        /// </summary>
        private void TriggerSelectEvent(BaseEventData a)
        {
            OnLocatableSelected?.Invoke();
        }

        /// <summary>
        /// Relays the hidden object's deselection to OnLocatableDeselected subscribers.
        /// </summary>
        private void TriggerDeselectEvent(BaseEventData a)
        {
            OnLocatableDeselected?.Invoke();
        }
        #endregion

        #region Logging

        /// <summary>
        /// Runs at subsystem registration, before scenes load. It replaces a logger created
        /// earlier, because static fields can survive into a new play session.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void OnRuntimeInitializeOnLoadMethod()
        {
            if (_loggerLazy.IsValueCreated)
            {
                _loggerLazy = new Lazy<ILogger>(() => ZLog.GetLogger<LocatableInputManager>());
            }
        }

        #endregion

        #endregion
    }
}

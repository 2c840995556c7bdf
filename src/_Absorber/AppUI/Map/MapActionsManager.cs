/*
 * Turns map input actions and pointer drags into camera moves, zooms and skews on the active map,
 * gated by network ownership of the map. A gesture start requests ownership through the ownership
 * manager, and gesture steps schedule a timed return of that ownership. A newer schedule cancels
 * the older one, so only the latest timer can return it. Two cancellation sources form a chain:
 * the ownership source is linked to the manager's despawn token, and the timeout source is linked
 * to the ownership source. Renewing ownership or despawning therefore cancels any pending return.
 * Handlers are subscribed in the constructor and removed in Dispose.
 */
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.Input.Abstract;
using _Absorber.Core.Network.Primatives;
using _Absorber.Core.Network.Utils;
using _Absorber.Core.Singleton;
using _Absorber.Core.Utility;
using _Absorber.Infrastructure.InputManager.ActionMaps;
using _Absorber.Infrastructure.InputManager.Abstract;
using _Absorber.Infrastructure.Managers.Network;
using _Absorber.Infrastructure.Managers.Network.Utility;
using _Absorber.Infrastructure.Maps;
using _Absorber.Infrastructure.Maps.ActiveMap;
using _Absorber.Infrastructure.Maps.Extensions;
using _Absorber.Infrastructure.Maps.Utility;
using System;
using System.Threading;
using Cysharp.Threading.Tasks;
using Microsoft.Extensions.Logging;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.Rendering;
using ILogger = Microsoft.Extensions.Logging.ILogger;
using Object = UnityEngine.Object;
using ZLogger;
using MathUtils = _Absorber.Core.Utility.MathUtils;

namespace _Absorber.AppUI.Map
{
    [Serializable]
    [AbsLog]
    public class MapActionsManager : IDisposable
    {
        private WorldMapActionMap _actions;
        /// <summary>
        /// Gate checked by every input and drag handler; ZoomTo clears it while the map animates.
        /// </summary>
        private bool _isEnabled = true;
        /// <summary>
        /// Distance of one Performed move event in world units; the rotated direction is normalized
        /// first, so diagonal input moves as far as straight input.
        /// </summary>
        [SerializeField] private float moveStepSize = 0.05f;
        private NetworkObjectOwnershipManager _ownershipManager;
        private MapEventReceiverBase _eventReceiver;
        private ICameraController _cameraController;
        /// <summary>
        /// Timer lengths in milliseconds for ReturnOwnershipAfterTimeout: long after requesting
        /// ownership or a left drag step, fast after zoom, move or gesture end, default after a
        /// zoom-to animation.
        /// </summary>
        private const int DefaultLongReturnMs = 5000;
        private const int DefaultReturnMs = 1000;
        private const int DefaultFastReturnMs = 500;
        public bool IsEnabled
        {
            get => _isEnabled;
            set => _isEnabled = value;
        }


        #region Logger

        /// <summary>
        /// The logger is fetched lazily on first use.
        /// </summary>
        static Lazy<ILogger> _loggerLazy = new (() => ZLog.GetLogger<MapActionsManager>());
        static ILogger Logger => _loggerLazy.Value;

        /// <summary>
        /// If a logger was already created, the lazy is replaced at subsystem registration so the
        /// next access fetches a new logger.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        static void OnRuntimeInitializeOnLoadMethod()
        {
            if(_loggerLazy.IsValueCreated)
                _loggerLazy = new(() => ZLog.GetLogger<MapActionsManager>());
        }

        #endregion


        /// <summary>
        /// Reads ActiveMap.NetworkOwnershipManager and ActionMapContainer.Instance immediately, so
        /// both must exist at construction; every subscription made here is undone in Dispose.
        /// </summary>
        public MapActionsManager(MapEventReceiverBase mapEventReceiver, ICameraController controller)
        {
            _cameraController = controller;
            _eventReceiver = mapEventReceiver;
            _ownershipManager = ActiveMap.NetworkOwnershipManager;
            _ownershipManager.OnOwnershipRPCResponse += OwnershipManagerOnOnOwnershipRPCResponse;
            _actions = ActionMapContainer.Instance.WorldMap;
            _actions.MoveInvoked += ActionsOnMoveInvoked;
            _actions.ResizeInvoked += ActionsOnResizeInvoked;
            _actions.ZoomInvoked += ActionsOnZoomInvoked;
            _actions.ZoomToInvoked += ActionsOnZoomToInvoked;

            _eventReceiver.DragStartEvent += DragStarted;
            _eventReceiver.DragEvent += Drag;
            _eventReceiver.DragEndEvent += DragEndEvent;
        }

        /// <summary>
        /// Started requests ownership; Performed focuses on the pointer's map point only when data
        /// can be written and the pointer hit the map; Waiting, Disabled and Canceled schedule a
        /// fast return; any other phase throws.
        /// </summary>
        private void ActionsOnZoomToInvoked(InputActionPhase phase)
        {
            if (!IsEnabled) return;

            LoadMousePosition();
            switch (phase)
            {
                case InputActionPhase.Started:
                    GetOwnership(false);
                    break;
                case InputActionPhase.Performed:
                    if (!_ownershipManager.CanWriteData) return;
                    if (_lastMouseMapPos == null) return;
                    // Drops the pending return so ownership is kept through the focus animation; a
                    // new timer starts only once the animation ends.
                    _timeoutSource.Cancel();
                    _cameraController.FocusOn(_lastMouseMapPos ?? ActiveMap.Current.transform.position);
                    // Turning IsEnabled off makes the other handlers ignore input until ActiveMap
                    // stops animating; the captured state is then restored and a DefaultReturnMs
                    // timer is set.
                    var enableState = IsEnabled;
                    IsEnabled = false;
                    UniTask.WaitUntil(() => !ActiveMap.Current.IsMapAnimating).ContinueWith(() =>
                    {
                        IsEnabled = enableState;
                        ReturnOwnershipAfterTimeout();
                    }).Forget();
                    break;
                case InputActionPhase.Waiting:
                case InputActionPhase.Disabled:
                case InputActionPhase.Canceled:
                    ReturnOwnershipAfterTimeout(DefaultFastReturnMs);
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(phase), phase, null);
            }
        }

        /// <summary>
        /// Unlike Move, Performed does not stop when CanWriteData is false; the flag is passed
        /// through to Zoom instead.
        /// </summary>
        private void ActionsOnZoomInvoked(float zoomVector, InputActionPhase phase)
        {
            if (!IsEnabled) return;
            
            LoadMousePosition();
            if (phase == InputActionPhase.Started)
                GetOwnership(false);
            
            if (phase != InputActionPhase.Performed) return;
            if (_lastMouseMapPos == null) return;
            _cameraController.Zoom(zoomVector, _ownershipManager.CanWriteData, true);
            ReturnOwnershipAfterTimeout(DefaultFastReturnMs);
        }

        /// <summary>
        /// Resize input is only logged.
        /// </summary>
        private void ActionsOnResizeInvoked(Vector2 vector, InputActionPhase phase)
        {
            if (!IsEnabled) return;

            Logger.ZLogDebug($"Got resize action with value {vector} in state {phase}");
        } 

        private void ActionsOnMoveInvoked(Vector2 vector, InputActionPhase phase)
        {
            if (!IsEnabled) return;

            if (phase == InputActionPhase.Started)
                GetOwnership(false);
            if (phase != InputActionPhase.Performed) return;
            if (!_ownershipManager.CanWriteData) return;

            // Input x and y map to world x and z on the horizontal plane.
            var direction = new Vector3(vector.x, 0, vector.y);


            // Both forward vectors are flattened to the horizontal plane, so the rotation turns
            // only about the vertical axis and makes the input relative to the camera's view
            // instead of the map's facing.
            var directionVector = ActiveMap.Current.transform.forward;
            directionVector.y = 0;
            var viewVector = UnityEngine.Camera.main.transform.forward;
            viewVector.y = 0;
            var rotation = Quaternion.FromToRotation(directionVector, viewVector);
            direction = (rotation * direction).normalized;


            direction *= moveStepSize;

            // The map is shifted opposite to the direction. Example: input (0,1) with map and
            // camera facing the same way gives an identity rotation and direction (0,0,0.05), so
            // the target is the map position minus (0,0,0.05).
            var moveVector = ActiveMap.Current.transform.position - direction;

            _cameraController.Move(moveVector, false);
          
            ReturnOwnershipAfterTimeout(DefaultFastReturnMs);
        }

        

        private Vector3? _lastMouseMapPos;
        /// <summary>
        /// Stores the surface point under the pointer, or null when there is no pointer location or
        /// it has no location part; null makes both zoom handlers skip Performed. A hit also
        /// updates the controller's mouse position.
        /// </summary>
        private void LoadMousePosition()
        {
            var pointerLocation = ActionMapContainer.Instance.GetMousePointerLocation();
            _lastMouseMapPos = pointerLocation is { location: not null } ? pointerLocation.Value.surface : null;
            if (_lastMouseMapPos != null) _cameraController.SetMousePosition(_lastMouseMapPos.Value);
        }


        private void DragStarted(PointerEventData data)
        {
            if (!IsEnabled) return;

            if (MathUtils.CanvasToTextureRaycasterData.PrimaryData == null)
            {
                Logger.ZLogError($"Could not load canvas data for raycasts!");
                return;
            }

            // Stored before the raycast, so it stays set even when the raycast misses, and Drag
            // then still acts on the gesture.
            _clickStartPosition = MathUtils.CanvasToTextureRaycasterData.PrimaryData.TransformScreenPointToRenderPoint(data.position);

            var (surface, location) = ActiveMap.Current.RaycastMapFromCanvasPoint(_clickStartPosition.Value);

            if (surface == null || location == null) return;

            _cameraController.SetPivotPoint(surface.Value);

            // Only a left drag requests ownership; right and middle drags skew without it.
            if (data.button == PointerEventData.InputButton.Left) { GetOwnership(); }
        }

        private void Drag(PointerEventData data)
        {
            if (!IsEnabled) return;

            if (_clickStartPosition == null) return;

            switch (data.button)
            {
                case PointerEventData.InputButton.Left:
                    if (_ownershipManager.CanWriteData) MoveDrag(data);
                    // Every left drag event restarts the long timer, so ownership is returned five
                    // seconds after the last drag event unless the drag end sets a shorter timer.
                    ReturnOwnershipAfterTimeout(DefaultLongReturnMs);
                    break;
                case PointerEventData.InputButton.Right:
                case PointerEventData.InputButton.Middle:
                    OnSkewDrag(data);
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(data.button), data.button, null);
            }
        }



        private void DragEndEvent(PointerEventData data)
        {
            // Cleared before the enabled check, so a drag that ends while disabled leaves no stale
            // start position.
            _clickStartPosition = null;

            if (!IsEnabled) return;

            if (data.button != PointerEventData.InputButton.Left) return;

            // Only a left drag end shortens the timer, and only when this client is the true owner
            // or is filtering stale data.
            if (_ownershipManager.IsFilteringStaleData ||
                _ownershipManager.IsTrueOwner) ReturnOwnershipAfterTimeout(DefaultFastReturnMs);
        }


        private void OnSkewDrag(PointerEventData data)
        {
            if (!IsEnabled) return;

            if (MathUtils.CanvasToTextureRaycasterData.PrimaryData == null)
            {
                Logger.ZLogError($"Could not load canvas data for raycasts!");
                return;
            }

            // Skew works on the pointer's movement since the last event, converted into render
            // space.
            _cameraController.Skew(MathUtils.CanvasToTextureRaycasterData.PrimaryData.TransformScreenPointToRenderPointDelta(data.delta));
        }
        private void MoveDrag(PointerEventData data)
        {
            if (!IsEnabled) return;

            if (MathUtils.CanvasToTextureRaycasterData.PrimaryData == null)
            {
                Logger.ZLogError($"Could not load canvas data for raycasts!");
                return;
            }

            // An event whose converted delta is zero produces no move.
            if (MathUtils.CanvasToTextureRaycasterData.PrimaryData.TransformScreenPointToRenderPoint(data.delta) == Vector2.zero) return;

            var point = MathUtils.CanvasToTextureRaycasterData.PrimaryData.TransformScreenPointToRenderPoint(data.position);


            _cameraController.Move(point);
        }

        /// <summary>
        /// Cancels the smooth, and tries to get ownership of the map. Only if <see cref="NetworkObjectOwnershipManager.CanRequestOwnership"/> returns true
        /// </summary>
        private void GetOwnership(bool stopSmoothing = false)
        {
            if (!IsEnabled) return;

            // stopSmoothing asks the server to cancel map-state smoothing before any ownership
            // check.
            if (stopSmoothing) ActiveMap.NetworkRPC.CancelMapStateSmooth_ServerRPC();
            if (!_ownershipManager.CanRequestOwnership) return;

            // Cancelling the ownership source also cancels the linked timeout source, dropping any
            // pending return; the new source is tied to the manager's despawn token.
            _ownershipSource.Cancel();
            _ownershipSource = CancellationTokenSource.CreateLinkedTokenSource(_ownershipManager.GetCancellationTokenOnDespawn());
            _ownershipManager.RequestOwnership(this);

            // A long return is scheduled right after the request.
            ReturnOwnershipAfterTimeout(DefaultLongReturnMs);
        }

        /// <summary>
        /// MissingRole and AlreadyOwned are ignored; any other response stops local map smoothing
        /// and renews the ownership source, which cancels every pending timed return until a later
        /// handler schedules one.
        /// </summary>
        private void OwnershipManagerOnOnOwnershipRPCResponse(NetworkObjectOwnershipManager.OwnershipEventType type)
        {
            if (type == NetworkObjectOwnershipManager.OwnershipEventType.MissingRole ||
                type == NetworkObjectOwnershipManager.OwnershipEventType.AlreadyOwned) return;

            ActiveMap.Current.CancelMapStateSmooth();
            _ownershipSource.Cancel();
            _ownershipSource = CancellationTokenSource.CreateLinkedTokenSource(_ownershipManager.GetCancellationTokenOnDespawn());
        }


        /// <summary>
        /// Each call cancels the previous timer and starts one linked to the ownership source, so
        /// only the latest call can return ownership. Example: a move at 0 ms sets 500 ms, a drag
        /// at 200 ms replaces it with 5000 ms, so the return happens at 5200 ms.
        /// </summary>
        private void ReturnOwnershipAfterTimeout(float time = DefaultReturnMs)
        {
            _timeoutSource.Cancel();
            _timeoutSource = CancellationTokenSource.CreateLinkedTokenSource(_ownershipSource.Token);

            ReturnOwnershipAfterTimeoutInternal(_timeoutSource.Token, time).Forget();
        }

        private async UniTask ReturnOwnershipAfterTimeoutInternal(CancellationToken token, float time)
        {
            if (token.IsCancellationRequested) return;


            // SuppressCancellationThrow turns cancellation into normal completion, so the token is
            // checked afterwards instead of an exception escaping the forgotten task.
            await UniTask.Delay(TimeSpan.FromMilliseconds(time), cancellationToken: token).SuppressCancellationThrow();

            // Ownership is returned only if this timer was not replaced and the client is the
            // owner or is filtering stale data.
            if (token.IsCancellationRequested || _ownershipManager is { IsOwner: false, IsFilteringStaleData: false }) return;

            _ownershipManager.ReturnOwnership(this);

        }


        /// <summary>
        /// The ownership source parents the timeout source; both fields are swapped for new sources
        /// when renewed.
        /// </summary>
        CancellationTokenSource _ownershipSource = new();
        CancellationTokenSource _timeoutSource = new();

        /// <summary>
        /// Render-space point where the current drag started; null means no drag is active, and
        /// Drag ignores events.
        /// </summary>
        private Vector2? _clickStartPosition;



        /// <summary>
        /// Removes every subscription made in the constructor and cancels the ownership source,
        /// which also cancels any pending timed return.
        /// </summary>
        public void Dispose()
        {
            _ownershipManager.OnOwnershipRPCResponse -= OwnershipManagerOnOnOwnershipRPCResponse;
            _actions.MoveInvoked -= ActionsOnMoveInvoked;
            _actions.ResizeInvoked -= ActionsOnResizeInvoked;
            _actions.ZoomInvoked -= ActionsOnZoomInvoked;
            _actions.ZoomToInvoked -= ActionsOnZoomToInvoked;


            _eventReceiver.DragStartEvent -= DragStarted;
            _eventReceiver.DragEvent -= Drag;
            _eventReceiver.DragEndEvent -= DragEndEvent;

            _ownershipSource.Cancel();
        }
    }
}

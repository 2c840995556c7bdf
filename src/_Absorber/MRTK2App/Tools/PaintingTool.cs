/*
 * Lets a hand draw strokes onto the map. A pointer press starts a drawing at the index fingertip.
 * Each drag queues fingertip positions, converts them into the drawn object's scaled local space
 * and adds them as points. Releasing, loosening the pinch or losing the hand ends the stroke.
 * _handInUse locks a stroke to the hand that started it, while _prevPoint, _pointBacklog and
 * _pointCounter carry stroke state between pointer events until StopPainting resets them. A
 * looping sound plays while points are being added, and StopPainting cancels it through a
 * CancellationTokenSource.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using _Absorber.App.Tools;
using _Absorber.App.Tools.Basic;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.Maps.Locatable;
using _Absorber.Core.Maps.Locations;
using _Absorber.Core.Network.Primatives;
using _Absorber.Core.Popup;
using _Absorber.Core.Popup.Abstract;
using _Absorber.Core.Services.Camera;
using _Absorber.Core.Singleton;
using _Absorber.Core.Testing;
using _Absorber.Core.Utility.Audio;
using _Absorber.Infrastructure.Managers.MapLocatables.Locatable;
using _Absorber.Infrastructure.Managers.MapLocatables.Service;
using _Absorber.Infrastructure.Managers.Network.Tools;
using _Absorber.Infrastructure.Managers.Network.Utility;
using _Absorber.Infrastructure.Popup;
using _Absorber.MRTK2App.Interactables.Utility;
using Cysharp.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Microsoft.MixedReality.Toolkit;
using Microsoft.MixedReality.Toolkit.Input;
using Microsoft.MixedReality.Toolkit.Utilities;
using Unity.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using ILogger = Microsoft.Extensions.Logging.ILogger;

namespace _Absorber.MRTK2App.Tools
{
    [AbsLog]
    public class PaintingTool : DrawingTool, IMixedRealityPointerHandler, IMixedRealitySourceStateHandler
    {
        /// <summary>
        /// Minimum world distance between accepted points: a fingertip 0.01 from the last accepted
        /// point adds nothing, while one 0.03 away adds a point.
        /// </summary>
        [SerializeField] private float _minDist = 0.025f;
        [SerializeField] private PreviewTool previewTool;
        [SerializeField] private AudioClip audioClip;
        /// <summary>
        /// Subtracted from the clip length to get the loop delay. A 0.2 s clip with a value of 25
        /// gives a 175 ms wait, so each play starts before the previous one ends.
        /// </summary>
        [SerializeField, Tooltip("In Milliseconds")] private int audioCutoff = 25;
        private CancellationTokenSource cts;
        /// <summary>
        /// Fingertip positions waiting to become stroke points; the queue is drained on every
        /// accepted drag and cleared when the stroke stops.
        /// </summary>
        private Queue<Vector3> _pointBacklog = new();

        public bool Interacting { get; private set; }
        private Vector3 _prevPoint;
        private Transform _leftIndex;
        private Transform _rightIndex;
        private Handedness _handInUse;
        private int _pointCounter = 0;
        /// <summary>
        /// A drag whose HandPoseUtils.CalculateIndexPinch value is below this ends the current
        /// stroke.
        /// </summary>
        private const float PINCH_CUTOFF = 0.25f;
        private int _ignoreLayerMask;
        private GameObject _currentPointerTarget;
        private NetworkObjectOwnershipManager _targetManager;
        public bool SnapToGround;
        [SerializeField] private UnityEvent onEnable;
        [SerializeField] private UnityEvent onDisable;
        [SerializeField] private UnityEvent onRelease;
        [SerializeField] private UnityEvent onHold;
        /// <summary>
        /// Passed to WorldToDeviceSpace and added along the locatable's up axis when SnapToGround
        /// is on.
        /// </summary>
        public float GroundOffset = 0.0025f; //2.5mm above ground

        /// <summary>
        /// Built on the first Show and then reused for every oversized-point warning.
        /// </summary>
        private static readonly Lazy<IPopupData> ErrorPopup = new(() => new MessagePopup()
                .SetContent("Drawing Exceeded Max Size! Zoom In to draw")
            .SetDuration(PopupDuration.Short)
            .SetMessageType(PopupMessageType.Warning));

        private static Lazy<ILogger> _loggerLazy = new(() => ZLog.GetLogger<PaintingTool>());
        private static ILogger Logger => _loggerLazy.Value;

        /// <summary>
        /// SubsystemRegistration runs as a play session starts. Replacing a Lazy that already holds
        /// a logger makes the next Logger access create a new logger instead of reusing the
        /// previous session's one.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void OnRuntimeInitializeOnLoadMethod()
        {
            if (_loggerLazy.IsValueCreated) _loggerLazy = new Lazy<ILogger>(() => ZLog.GetLogger<PaintingTool>());
        }

        protected override void Awake()
        {
            // Only pointer targets on these layers, or no target at all, let presses and drags
            // through.
            _ignoreLayerMask = LayerMask.GetMask("FrustrumProjection", "MapBounds");
            base.Awake();
            // Dedicated servers skip the fingertip lookups, and OnEnable and OnDisable skip input
            // registration there as well.
            if (PlatformUtils.IsDedicatedServer) return;
            _leftIndex = CoreServices.GetInputSystemDataProvider<IMixedRealityHandJointService>()
                .RequestJointTransform(TrackedHandJoint.IndexTip, Handedness.Left);
            _rightIndex = CoreServices.GetInputSystemDataProvider<IMixedRealityHandJointService>()
                .RequestJointTransform(TrackedHandJoint.IndexTip, Handedness.Right);
        }

        private void OnEnable()
        {
            if (PlatformUtils.IsDedicatedServer) return;
            CoreServices.InputSystem?.RegisterHandler<IMixedRealityPointerHandler>(this);
            CoreServices.InputSystem?.RegisterHandler<IMixedRealitySourceStateHandler>(this);
            onEnable?.Invoke();
        }

        private void OnDisable()
        {
            if (PlatformUtils.IsDedicatedServer) return;
            CoreServices.InputSystem?.UnregisterHandler<IMixedRealityPointerHandler>(this);
            CoreServices.InputSystem?.UnregisterHandler<IMixedRealitySourceStateHandler>(this);
            onDisable?.Invoke();
        }

        public override UniversalMapLocatable GetMapLocatable()
        {
            // Returns the map locatable of the drawing held in the inherited _currentDrawnObject.
            return _currentDrawnObject.mapLocatablePoint;
        }

        public void OnPointerClicked(MixedRealityPointerEventData eventData)
        {
        }

        public void OnPointerDown(MixedRealityPointerEventData data)
        {
            var pointer = data?.Pointer?.Result?.CurrentPointerTarget;
            // OR-ing the target's layer bit into the mask leaves the mask unchanged only when that
            // layer is already in it, so a target on any other layer makes the press return early.
            if (pointer != null && _ignoreLayerMask != (_ignoreLayerMask | 1 << pointer.layer))
                return;

            if (pointer != null) _targetManager = pointer.GetComponentInParent<NetworkObjectOwnershipManager>();
            _currentPointerTarget = pointer;
            
            // If a second hand presses while a stroke is active, only the pointer target is
            // updated; _handInUse keeps the first hand.
            if (_handInUse != Handedness.None) return;
            _handInUse = data.Handedness;
            if (_handInUse == Handedness.Right)
                _prevPoint = _rightIndex.position;
            else if (_handInUse == Handedness.Left)
                _prevPoint = _leftIndex.position;

            // A fingertip outside the CamHeightData box starts no stroke: nothing is queued, no
            // preview is shown and no drawing begins.
            if (!CamHeightData.Instance.IsPositionInBox(_prevPoint)) return;
            // This first point equals _prevPoint, so the drag loop discards it as closer than
            // _minDist.
            _pointBacklog.Enqueue(_prevPoint);
            if (previewTool != null)
                previewTool.OnStartInteraction(_handInUse.ToUnityHandedness());
            Interacting = true;
            // only draw on the ground plane
            var loc = MonoBehaviourSingleton<LocationMapService>.Instance.WorldToMapLocation(_prevPoint);
            loc.Altitude = 0;
            StartDrawing((Location)loc);
        }

        public void OnPointerDragged(MixedRealityPointerEventData data)
        {
            var pointer = data?.Pointer?.Result?.CurrentPointerTarget;
            if (pointer != null && _ignoreLayerMask != (_ignoreLayerMask | 1 << pointer.layer))
                return;

            // The ownership manager is looked up again only when the target changes, so repeated
            // drags over the same target skip GetComponentInParent.
            if (pointer is not null && pointer != _currentPointerTarget)
            {
                _currentPointerTarget = pointer;
                _targetManager = pointer.GetComponentInParent<NetworkObjectOwnershipManager>();
            }

            // While the target's ownership manager reports IsFilteringStaleData, drags are dropped
            // before any point is queued.
            if (_targetManager is not null && _targetManager.IsFilteringStaleData)
                return;
            
            // Drags from the other hand never extend this stroke.
            if (data.Pointer.Controller.ControllerHandedness != _handInUse) return;
            var map = _currentDrawnObject?.mapLocatablePoint;
            if (map == null) return;
            // Until the map service reports the drawn locatable as initialized, drags are neither
            // queued nor drawn.
            if (!MonoBehaviourSingleton<LocationMapService>.Instance.IsMapLocatableInitialized(
                    _currentDrawnObject.mapLocatablePoint))
                return;

            if (HandPoseUtils.CalculateIndexPinch(_handInUse) < PINCH_CUTOFF)
            {
                // raise pointer up here to ensure we never leave the alias sound loop running unintentionally
                OnPointerUp(data);
                return;
            }

            if (data.Handedness == Handedness.Right)
                _pointBacklog.Enqueue(_rightIndex.position);
            else if (data.Handedness == Handedness.Left)
                _pointBacklog.Enqueue(_leftIndex.position);

            // Counts drags that get past all the checks. From the sixth onward, onHold fires on
            // every drag until StopPainting resets the count.
            _pointCounter++;
            if (_pointCounter >= 6) onHold?.Invoke();

            // The whole backlog is drained on each drag, with spacing measured from the last
            // accepted point, so one call can add several points.
            while (_pointBacklog.Count > 0)
            {
                var pt = _pointBacklog.Dequeue();
                if (Vector3.Distance(_prevPoint, pt) < _minDist) continue;
                var transformedPoint = WorldToDeviceSpace(_currentDrawnObject.mapLocatablePoint, pt, SnapToGround, GroundOffset);
                // NaN, infinite or very large local coordinates, which division by a tiny
                // RenderContainer scale can produce, end the stroke and show the warning instead
                // of sending the point.
                if (float.IsNaN(transformedPoint.sqrMagnitude) || float.IsInfinity(transformedPoint.sqrMagnitude) ||
                    transformedPoint.magnitude >= 1e6f)
                {
                    Logger.Warning(this, $"Got point of size {transformedPoint.sqrMagnitude}, ignoring and sending error popup");
                    StopPaintingProcess(data);
                    ErrorPopup.Value.Show();
                    return;
                }

                _currentDrawnObject.AddPoint_ServerRPC(transformedPoint);
                _prevPoint = pt;
                // Starts the sound loop on the first accepted point and restarts it after a
                // cancellation; a loop that is already running is left alone.
                if (cts == null || (cts != null && cts.IsCancellationRequested)) AliasSoundStart();
            }
        }

        public void OnPointerUp(MixedRealityPointerEventData data)
        {
            StopPaintingProcess(data);
        }

        private void StopPaintingProcess(MixedRealityPointerEventData data)
        {
            // OnEndInteraction runs for a release by either hand, but the stroke ends only when
            // the releasing hand is the one drawing.
            base.OnEndInteraction(data.Handedness.ToUnityHandedness());
            if (data.Handedness != _handInUse) return;
            StopPainting();
        }

        public void AliasSoundStart()
        {
            // The earlier token is cancelled first, so only one loop keeps running after each
            // call.
            cts?.Cancel();
            cts = new CancellationTokenSource();
            AliasSoundAsync(cts.Token).Forget();
        }

        public async UniTaskVoid AliasSoundAsync(CancellationToken token)
        {
            // Cancellation is checked only between plays, so after AliasSoundEnd one more delay
            // can pass before the loop exits.
            while (!token.IsCancellationRequested)
            {
                StaticAudioPlayer.PlaySound(audioClip, transform.position);
                await UniTask.Delay((int)(audioClip.length * 1000 - audioCutoff));
            }
        }

        public void AliasSoundEnd()
        {
            cts?.Cancel();
        }

        /// <summary>
        /// Finishes a PaintedObject first, then clears stroke state so the next OnPointerDown can
        /// claim a hand. It then fires onRelease, ends the base drawing and stops the sound loop.
        /// </summary>
        private void StopPainting()
        {
            if (_currentDrawnObject is PaintedObject po)
                po.OnFinishPainting();
            Interacting = false;
            _currentPointerTarget = null;
            _targetManager = null;
            _handInUse = Handedness.None;
            _pointCounter = 0;
            _pointBacklog.Clear();
            onRelease?.Invoke();
            StopDrawing();
            AliasSoundEnd();
        }

        public override void Relocate(Location location)
        {
        }

        public override void Relocate(Vector3 position)
        {
        }

        public void OnSourceDetected(SourceStateEventData eventData)
        {
        }

        /// <summary>
        /// If the drawing hand stops being tracked, the stroke ends without waiting for a
        /// pointer-up.
        /// </summary>
        public void OnSourceLost(SourceStateEventData eventData)
        {
            if (eventData.Controller.ControllerHandedness == _handInUse)
                StopPainting();
        }

        public void SetGroundPainting(bool newState)
        {
            SnapToGround = newState;
        }

        /// <summary>
        /// Converts a world fingertip position into an offset from the target's map position in the
        /// target's local frame, divided per axis by the RenderContainer's world scale. Example: a
        /// local offset of (4, 0, 6) with a lossy scale of (2, 2, 2) returns (2, 0, 3).
        /// </summary>
        private static Vector3 WorldToDeviceSpace(
            _Absorber.Infrastructure.Managers.MapLocatables.Locatable.UniversalMapLocatable target,
            Vector3 paintPoint,
            bool snapToGround = false,
            float groundOffset = 0.05f)
        {
            // This path will override target elevation with map height, so we need to treat this
            // point special because it currently contains local elevation - transform to snap to ground
            // scenario where we ignore local elevation and detach from player height
            if (snapToGround)
            {
                paintPoint = CamHeightData.Instance.WorldPosToAltPos(paintPoint) +
                             target.transform.up * groundOffset;
            }


            // parent transform local space
            var initialLocation = target.transform.InverseTransformPoint(paintPoint);

            // map transform local space
            var worldPos =
                MonoBehaviourSingleton<LocationMapService>.Instance.GetWorldPosition(target);
            var mapLocation = target.transform.InverseTransformPoint(worldPos);
            // difference between subject and map, only relevant for x,z parameters
            var offset = initialLocation - mapLocation;
            var scale = target.RenderContainer.transform.lossyScale;
            // Need to do multiply by inverse since this is being divided in the mesh data
            var globalScaleFactor = new Vector3(1.0f / scale.x, 1.0f / scale.y, 1.0f / scale.z);
            return Vector3.Scale(offset, globalScaleFactor);
        }
    }
}

/*
 * Turns a two-hand pinch into zooming, rotating and recentring the active map. Pointer down
 * records which hand pinched; once both are down it resets the cancellation sources, requests
 * network ownership and captures a baseline of hand distance, hand direction, map yaw, hand
 * midpoint, coordinates and zoom. While zooming, Update runs only on the true owner or when no
 * ownership manager exists; it scales zoom with the change in hand distance, rotates the map's
 * parent about its up axis past a dead zone, and shifts the map position. Releasing either hand
 * ends the gesture and hands ownership back after a delay, and a popup warns when zoom reaches
 * either limit.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.Maps.Absorber;
using _Absorber.Core.Popup.Abstract;
using _Absorber.Infrastructure.Managers.Network.Utility;
using _Absorber.Infrastructure.Maps.ActiveMap;
using _Absorber.MRTK2App.Interactables.Impl;
using _Absorber.MRTK2App.Map.Controllers;
using _Absorber.Infrastructure.Popup;
using Microsoft.MixedReality.Toolkit.Input;
using Microsoft.MixedReality.Toolkit.UI;
using Microsoft.MixedReality.Toolkit.Utilities;
using UnityEngine;
using _Absorber.Core.Popup;
using Microsoft.Extensions.Logging;
using ILogger = Microsoft.Extensions.Logging.ILogger;

namespace _Absorber.MRTK2App.Interactables.Map.Zoom
{
    [AbsLog] public class MapZoomInteraction : AbsorberInteractable
    {
        [SerializeField] private AbsorberMap map;
        /// <summary>
        /// Zoom levels gained per unit of change in hand distance; see the worked example in
        /// Update.
        /// </summary>
        [SerializeField] float zoomMultiplier = 10;

        /// <summary>
        /// Defaults that Start replaces with the map's own limits.
        /// </summary>
        private float _maxZoom = 20f;
        private float _minZoom = 4.01f;

        [SerializeField] private AudioClip interactionActivatedSound;
        [SerializeField] private AudioClip interactionDeactivatedSound;

        private float _initialDistBetweenHands;
        private float _initialTargetRotation;
        /// <summary>
        /// Prefilled with two null slots so index 0 (right hand) and index 1 (left hand) can be
        /// assigned directly; Update reads both only after both hands have pinched.
        /// </summary>
        private List<IMixedRealityPointer> _handPointers = new(new IMixedRealityPointer[2]);

        /// <summary>
        /// Once set during a grab, rotation stops and only zoom follows the hands; each new grab
        /// clears it.
        /// </summary>
        private bool _zoomLockIn;

        private Vector3 _initialHandDirection = Vector3.zero;
        /// <summary>
        /// True at the start of each grab and false from the first frame the angle leaves the dead
        /// zone, after which any angle rotates the map.
        /// </summary>
        private bool _inDeadZone = true;

        [SerializeField] private float rotationDeadZoneDegrees = 15f; // how many degrees before rotation starts
        [SerializeField] private int releaseDelayFrames = 30; // 30 fps roughly half a second
        [SerializeField] private float rotationDampSmoothTime = .25f;
        [SerializeField] private float zoomLockInAmount = .35f;
        private float _rotationDamp;

        private float _initialZoomLevel;
        private Vector3 _handMidPoint;

        /// <summary>
        /// Cancelled on every pointer up and recreated on a two-hand pinch; OnResponse treats its
        /// cancelled state as a hand having been released.
        /// </summary>
        private CancellationTokenSource _pointerUpCts = new();
        /// <summary>
        /// Its token guards the delayed ownership return, so a new two-hand pinch cancels a return
        /// that is still pending.
        /// </summary>
        private CancellationTokenSource _resetGrabCts = new();

        private double _initLon;
        private double _initLat;

        /// <summary>
        /// With popupRequested this makes the limit popup show once per excursion past a limit:
        /// popupRequested blocks repeats until zoom comes back inside the range, and this flag is
        /// cleared when a hand is released at a limit.
        /// </summary>
        private bool isWarningValid;
        private bool popupRequested;
        private IPopupData _limitPopup;

        /// <summary>
        /// Prevention object for ownership
        /// </summary>
        private NetworkObjectOwnershipManager _ownershipManager;
        private static Lazy<ILogger> _loggerLazy = new(ZLog.GetLogger<MapZoomInteraction>);
        private static ILogger Logger => _loggerLazy.Value;

        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.AfterSceneLoad)]
        static void OnRuntimeInitializeOnLoadMethod()
        {
            if (_loggerLazy.IsValueCreated)
            {
                _loggerLazy = new Lazy<ILogger>(() => ZLog.GetLogger<MapZoomInteraction>());
            }
        }

        [SerializeField] private MapScrollController _scrollController;
        private bool RightPinch = false;
        private bool LeftPinch = false;
        private bool _zooming = false;

        public float MaxZoom { get => _maxZoom; private set => _maxZoom = value; }
        public float MinZoom { get => _minZoom; private set => _minZoom = value; }

        public bool ZoomingState { get => _zooming; private set => _zooming = value; }
        
        protected override void Awake()
        {
            base.Awake();
            
            // Built once and reused; Update checks IsShowing before showing it again.
            _limitPopup = new MessagePopup()
                .SetContent("Limit Reached")
                .SetDuration(PopupDuration.Long)
                .SetMessageType(PopupMessageType.Warning);
        }

        private void Start()
        {
            // The active map replaces whatever was assigned to the serialized field.
            map = ActiveMap.Current;

            _initialZoomLevel = map.GetZoomLevel();
            MaxZoom = map.GetMaxZoom();
            MinZoom = map.GetMinZoom();

            isWarningValid = true;

            // Searched up the parents as well; it may be null, and each use below checks for that,
            // so the gesture also runs without an ownership manager.
            _ownershipManager = GetComponentInParent<NetworkObjectOwnershipManager>();
            if (_ownershipManager != null)
                _ownershipManager.OnOwnershipRPCResponse += OnResponse;
        }
        
        void OnDestroy()
        {
            if (_ownershipManager != null)
                _ownershipManager.OnOwnershipRPCResponse -= OnResponse;
        }
        
        private void OnResponse(NetworkObjectOwnershipManager.OwnershipEventType e)
        {
            // Ends zooming when ownership is gained after a hand was already released while the
            // zooming flag is still set.
            if (e == NetworkObjectOwnershipManager.OwnershipEventType.Gained && _pointerUpCts.IsCancellationRequested &
                _zooming)
            {
                Logger.Trace(this, "Got Gained response while the pointer was up and was zooming");
                ClearZoomingLogic();
            }
        }
        
        private void Update()
        {
            double lon;
            double lat;
            double tmpMinLon;
            double tmpMinLat;

            // A client that has an ownership manager but is not the true owner does nothing, so
            // only the owner drives the map.
            if (_ownershipManager != null && !_ownershipManager.IsTrueOwner)
                return;
            
            if (_zooming)
            {
                if (_ownershipManager?.IsTrueOwner ?? true)
                {
                    // Right-to-left hand vector; its signed angle from the baseline vector about
                    // the map parent's up axis is the yaw to add.
                    Vector3 currentHandDirection = (_handPointers[1].Position - _handPointers[0].Position).normalized;
                    Transform mapTransform = map.transform.parent;

                    float rotationToApply =
                        Vector3.SignedAngle(_initialHandDirection, currentHandDirection, mapTransform.up);

                    float newDistBet = Vector3.Distance(_handPointers[0].Position, _handPointers[1].Position);

                    // Inside the dead zone yaw stays pinned to the grab's starting value: with the
                    // 15 degree default, a 10 degree twist leaves the map unrotated, while 20
                    // degrees starts rotation and later small angles still rotate.
                    if (Mathf.Abs(rotationToApply) < rotationDeadZoneDegrees && _inDeadZone)
                    {
                        Vector3 euler = mapTransform.localEulerAngles;
                        euler.y = _initialTargetRotation;
                        mapTransform.localEulerAngles = euler;
                    }
                    else if (!_zoomLockIn)
                    {
                        _inDeadZone = false;
                        Vector3 euler = mapTransform.localEulerAngles;

                        // Eases toward starting yaw plus hand angle over rotationDampSmoothTime,
                        // with _rotationDamp carrying the angular velocity between frames.
                        float target = Mathf.SmoothDampAngle(euler.y, (_initialTargetRotation + rotationToApply),
                            ref _rotationDamp, rotationDampSmoothTime);
                        euler.y = target;
                        mapTransform.localEulerAngles = euler;
                        map.SetZoomLevel(_initialZoomLevel);
                    }

                    // Spreading the hands raises zoom: with baseline 10, hands moving from 0.3 to
                    // 0.4 apart and multiplier 10, zoom = 10 - (0.3 - 0.4) * 10 = 11.
                    float newZoomLevel = _initialZoomLevel - (_initialDistBetweenHands - newDistBet) * zoomMultiplier;

                    // Tested on the unclamped value, so reaching a limit exactly counts as hitting
                    // it.
                    if (newZoomLevel >= _maxZoom || newZoomLevel <= _minZoom)
                    {
                        if (isWarningValid){
                            if (_limitPopup.IsShowing == false & popupRequested == false)
                            {
                                _limitPopup.Show();
                                popupRequested = true;
                            }
                        }
                    }
                    
                    // Being strictly inside the range re-arms the warning for the next time a
                    // limit is hit.
                    if (newZoomLevel < _maxZoom & newZoomLevel > _minZoom)
                    {
                        popupRequested = false;
                        isWarningValid = true;
                    }
                    
                    // lock values so user doesn't need to fight to rotate the map
                    if (Mathf.Abs(newZoomLevel - _initialZoomLevel) > zoomLockInAmount)
                    {
                        // Checked after the rotation step, so lock-in takes effect from the next
                        // frame; in the worked example the change of 1 exceeds the 0.35 default.
                        _zoomLockIn = true;
                    }

                    //limit zoom so the UI doesn't dissapear on the map and hamper adjustments
                    newZoomLevel = Mathf.Clamp(newZoomLevel, _minZoom, _maxZoom); 
                    // Clamped only after the limit and lock-in checks have used the raw value.
                    map.SetZoomLevel(newZoomLevel);

                    // center around the current zoom point, non-essential but makes the app nicer to use
                    map.GetCoordsByWorldPosition(_handMidPoint, out lon, out lat);

                    //get position float will convert to double as it acts as more of 'deltas'. 
                    map.GetPosition(out tmpMinLon, out tmpMinLat);

                    // The coordinates under the grab midpoint now are compared with those captured
                    // at grab start, and the map position is offset by that difference, each axis
                    // limited to plus or minus 10 per frame.
                    double deltaLon = _initLon - lon;
                    double deltaLat = _initLat - lat;

                    deltaLon = Math.Clamp(deltaLon, -10, 10);
                    deltaLat = Math.Clamp(deltaLat, -10, 10);

                    map.SetPosition(tmpMinLon + deltaLon, tmpMinLat + deltaLat);
                }
            }
        }

        private void EnterZoomingLogic(CancellationToken token)
        {
            // A repeated pointer down while already zooming leaves the baseline untouched.
            if (!_zooming)
            {
                if (_ownershipManager != null)
                {
                    // Skips a new ownership request when this component is already a requester.
                    if (!_ownershipManager.HasRequester(this))
                    {
                        _ownershipManager.RequestOwnership(this);
                    }
                }
                
                _zooming = true;
                Transform mapTransform = map.transform.parent;
                _initialDistBetweenHands = Vector3.Distance(_handPointers[0].Position, _handPointers[1].Position);
                _initialHandDirection =
                    (_handPointers[1].Position - _handPointers[0].Position).normalized;
                _initialTargetRotation = mapTransform.localEulerAngles.y;

                _inDeadZone = true;
                _zoomLockIn = false;

                // The midpoint is captured once per grab; later hand movement does not move it.
                _handMidPoint = (_handPointers[0].Position + _handPointers[1].Position) / 2;

                map.GetCoordsByWorldPosition(_handMidPoint, out _initLon, out _initLat);
                _initialZoomLevel = map.GetZoomLevel();

                AudioSource.PlayClipAtPoint(interactionActivatedSound, transform.position);
            }
        }

        public override void OnPointerDown(MixedRealityPointerEventData data)
        {
            if (data.Handedness == Handedness.Right)
            {
                RightPinch = true;
                // The right hand always fills slot 0 and the left slot 1; any other handedness
                // changes neither flag nor slot.
                _handPointers[0] = data.Pointer;
            }
            else if (data.Handedness == Handedness.Left)
            {
                LeftPinch = true;
                _handPointers[1] = data.Pointer;
            }

            if (RightPinch && LeftPinch)
            {
                // Cancelling both sources stops a delayed ownership return and clears the released
                // state from the previous gesture before new sources, linked to the component's
                // destroy token, replace them.
                _pointerUpCts.Cancel();
                _resetGrabCts.Cancel();
                _pointerUpCts = CancellationTokenSource.CreateLinkedTokenSource(destroyCancellationToken);
                _resetGrabCts = CancellationTokenSource.CreateLinkedTokenSource(destroyCancellationToken);
                Logger.Trace(this, "Entering Zoom Logic and resetting pointer and grab tokens");
                EnterZoomingLogic(_pointerUpCts.Token);
            }
        }
        
        private void ClearZoomingLogic()
        {
            if (_zooming)
            {
                if (_ownershipManager != null)
                {
                    Logger.Trace(this, $"Clearing Zoom Logic and returning ownership in {releaseDelayFrames} frames!");
                    // With no ownership manager there is no return and no release sound; _zooming
                    // is cleared either way.
                    _ownershipManager.ReturnOwnershipDelayed(this, releaseDelayFrames, _resetGrabCts.Token).Forget();
                    AudioSource.PlayClipAtPoint(interactionDeactivatedSound, transform.position);
                }
            }

            _zooming = false;
        }

        public override void OnPointerUp(MixedRealityPointerEventData data)
        {
            if (data.Handedness == Handedness.Right)
            {
                RightPinch = false;
            }
            else if (data.Handedness == Handedness.Left)
            {
                LeftPinch = false;
            }

            // Releasing at a limit turns the warning off until zoom comes back inside the range,
            // so a next grab that starts at the limit does not show the popup at once.
            if (isWarningValid)
            {
                if (map.GetZoomLevel() >= _maxZoom || map.GetZoomLevel() <= _minZoom)
                {
                    isWarningValid = false;
                }
            }
            
            // Releasing either hand ends the gesture; pinching both again captures a new baseline.
            _pointerUpCts.Cancel();
            if (_zooming)
            {
                ClearZoomingLogic();
            }
        }

        /// <summary>
        /// Left empty, so the manipulator events the base class subscribes have no effect here;
        /// zoom comes only from the pointer callbacks.
        /// </summary>
        public override void OnManipulationEnd(ManipulationEventData data)
        {
        }

        public override void OnManipulationStart(ManipulationEventData data)
        {
        }
    }
}

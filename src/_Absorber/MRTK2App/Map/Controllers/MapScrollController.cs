/*
 * Lets a hand drag the active map and then coast it after release. Awake collects fingertip chaser
 * colliders whose enter and exit events fill per-hand dictionaries. Each Update treats three or
 * more fingertips of one hand inside as a grab, requests network ownership when an ownership
 * manager exists, and advances MapInteractionState. While Scrolling, MapUpdate shifts the map
 * centre by how far the grabbed point has moved and records recent speeds and shifts. On release
 * MapEndScrolling averages them and starts a coroutine that moves the map in decaying steps, after
 * which ownership is returned and the state goes back to Idle.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using _Absorber.App.Components.UI.HUD.Hands;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Infrastructure.Managers.Network.Utility;
using _Absorber.Infrastructure.Maps.ActiveMap;
using _Absorber.Infrastructure.Maps.MapSDK.MapController.Abstract;
using _Absorber.MRTK2App.Interactables.Map.Zoom;
using Microsoft.Extensions.Logging;
using ILogger = Microsoft.Extensions.Logging.ILogger;
using Microsoft.MixedReality.Toolkit;
using Microsoft.MixedReality.Toolkit.Input;
using Microsoft.MixedReality.Toolkit.Utilities;
using Microsoft.MixedReality.Toolkit.Utilities.Solvers;
using Unity.Netcode;
using UnityEngine;
using UnityEngine.Events;
using Debug = UnityEngine.Debug;

namespace _Absorber.MRTK2App.Map.Controllers
{
    [AbsLog("")]
    public class MapScrollController : MapScrollControllerBase
    {
        [SerializeField]
        [Implements(typeof(ITransformSmoothingLogic), TypeGrouping.ByNamespaceFlat)]
        [Tooltip("The concrete type of TransformSmoothingLogic to use for smoothing between transforms.")]
        private SystemType transformSmoothingLogicType = typeof(DefaultTransformSmoothingLogic);
        
        /// <summary>
        /// Passed as the smoothing amount to SmoothPosition each frame while following the wrist.
        /// </summary>
        [SerializeField]
        [Range(0f, 1f)]
        [Tooltip("Enter amount representing amount of smoothing to apply to the movement. Smoothing of 0 means no smoothing. Max value means no change to value.")]
        private float moveLerpTime = 0.001f;
        
        /// <summary>
        /// Upper bound, in world units per second, for the averaged release speed that starts
        /// coasting.
        /// </summary>
        [SerializeField]
        private float maxVelocity = 3f;
        
        /// <summary>
        /// Fraction of the coast step and speed removed each frame; 0.9 keeps only a tenth per
        /// frame.
        /// </summary>
        [SerializeField]
        [Range(0.01f, 1f)]
        private float velocityScrollDampFactor = 0.9f;
        
        private readonly List<ChaserColidersStatus> _tipChasersList = new();
        private readonly Dictionary<string, SolverHandler> _rightHandSolverDictionary = new ();
        private readonly Dictionary<string, SolverHandler> _leftHandSolverDictionary = new ();
        private  MapZoomInteraction _zoomController;
        /// <summary>
        /// Number of distinct fingertips of one hand that must be inside the map for it to count as
        /// a grab.
        /// </summary>
        private const int FingerCount = 3;
        /// <summary>
        /// Which hand currently drives the drag; None means no hand is grabbing.
        /// </summary>
        private Handedness _handsInsideTheMap = Handedness.None;
        public MapInteractionState currentMapInteractionState = MapInteractionState.Idle;
        [SerializeField]
        ChaserColidersStatus rightWristChaser;
        [SerializeField]
        ChaserColidersStatus leftWristChaser;
        
        private NetworkObjectOwnershipManager _ownershipManager;
        
        /// <summary>
        /// Map coordinates under the wrist when the drag was anchored; each frame's coordinates
        /// under the hand are compared against these.
        /// </summary>
        private double _initLat;
        private double _initLon;
        private ChaserColidersStatus _initialWristChaser;
        private ChaserColidersStatus _currentWristChaser;
        private Vector3 _prevHandPos;
        private ITransformSmoothingLogic _smoothingLogic;
        
        /// <summary>
        /// Per-frame wrist speeds and map shifts, enqueued and dequeued together so both hold the
        /// same count, at most FrameHistoryCount.
        /// </summary>
        private readonly Queue<float> _velocityHistory = new();
        private readonly Queue<(double lonDelta, double latDelta)> _scrollHistory = new();
        private const int FrameHistoryCount = 10;
        private const float VelocityThreshold = 0.02f;
        

        /// <summary>
        /// Handle of the coast coroutine started by MapEndScrolling.
        /// </summary>
        protected Coroutine VelocityScroll;

        protected void Awake()
        {
            // The true argument includes inactive children; any chaser whose name contains "wrist"
            // in any letter case is left out, so only fingertip chasers count toward a grab.
            foreach (var child in GetComponentsInChildren<ChaserColidersStatus>(true))
            {
                if (!child.name.ToLower().Contains("wrist"))
                {
                    _tipChasersList.Add(child);
                }
                
            }
            
            // The serialized type is created by reflection; if it does not implement
            // ITransformSmoothingLogic the cast yields null, and MapUpdate then returns before
            // moving the map.
            _smoothingLogic = Activator.CreateInstance(transformSmoothingLogicType) as ITransformSmoothingLogic;
            _ownershipManager = GetComponentInParent<NetworkObjectOwnershipManager>();
            
            // Requires ActiveMap.Current to exist when this component wakes.
            _zoomController = ActiveMap.Current.GetComponentInChildren<MapZoomInteraction>();
        }

        protected void OnEnable()
        {
            foreach (var chaser in _tipChasersList)
            {
                chaser.OnEnterEvent.AddListener(OnAddToHandDict);
                chaser.OnExitEvent.AddListener(OnRemoveToHandDict);
            }
        }

        protected void OnDisable()
        {
            foreach (var chaser in _tipChasersList)
            {
                chaser.OnEnterEvent.RemoveAllListeners();
                chaser.OnExitEvent.RemoveAllListeners();
            }

            // Clearing both dictionaries means fingers that were inside at disable time are not
            // counted after re-enable until they enter again.
            _rightHandSolverDictionary.Clear();
            _leftHandSolverDictionary.Clear();
        }

        private void Update()
        {
            // && binds before ||, so this exits when the zoom controller is zooming or when
            // scrolling is blocked. With the speed history cleared, MapEndScrolling goes straight
            // to FinishedScrolling, which also ends any running coast because its loop needs
            // VelocityScrolling.
            if (_zoomController && _zoomController.ZoomingState || ScrollingBlocked)
            {
                _velocityHistory.Clear();
                MapEndScrolling();
                return;
            }
            
            // Right is checked before Left, so when both hands grab in the same frame the left
            // hand is the one left in _handsInsideTheMap.
            CheckHandStatus(Handedness.Right);
            CheckHandStatus(Handedness.Left);
            MapUpdate();
        }

        private void CheckHandStatus(Handedness handedness)
        {

            var currentHandPoseDict = handedness switch
            {
                Handedness.Left => _leftHandSolverDictionary,
                Handedness.Right => _rightHandSolverDictionary,
                _ => null
            };
            

            if (currentHandPoseDict == null)
            {
                Logger.Error(this, "MapScrollController.cs Dictionary is null");
                return;
            }
            
            // 여기서는 손이 움켜지고 있는 것을 감지한다. 
            if (currentHandPoseDict.Count >= FingerCount)
            {
                // A non-owner requests ownership and waits; an owner re-requests whenever
                // HasRequester reports this component absent.
                if (_ownershipManager && !_ownershipManager.IsTrueOwner)
                {
                    _ownershipManager.RequestOwnership(this, false);
                    currentMapInteractionState = MapInteractionState.AwaitingOwnership;
                }
                else if (_ownershipManager && !_ownershipManager.HasRequester(this))
                {
                    _ownershipManager.RequestOwnership(this, false);
                }
                if(handedness == Handedness.Right)
                {
                    _handsInsideTheMap = Handedness.Right;
                }
                else if (handedness == Handedness.Left)
                {
                    _handsInsideTheMap = Handedness.Left;
                }

                // A drag starts only once ownership is held, or when no ownership manager exists;
                // a drag already Scrolling keeps its existing anchor.
                if ((_ownershipManager?.IsTrueOwner ?? true) && currentMapInteractionState != MapInteractionState.Scrolling)
                {
                    _initialWristChaser = handedness == Handedness.Right ? rightWristChaser : leftWristChaser;
                    InitializeScroll(_initialWristChaser);
                    
                    currentMapInteractionState = MapInteractionState.Scrolling;
                }
            }
            else
            {
                // Ends a grab that was still waiting for ownership once no hand is recorded as
                // grabbing.
                if (currentMapInteractionState == MapInteractionState.AwaitingOwnership &&
                    _handsInsideTheMap == Handedness.None)
                {
                    currentMapInteractionState = MapInteractionState.FinishedScrolling;
                }

                // 멀티 터치를 지원하지 않는.. 코드
                if (handedness == Handedness.Right)
                {
                    // A released hand only clears the slot if the other hand does not hold it: if
                    // the right hand lets go while the left still grabs, _handsInsideTheMap stays
                    // Left.
                    if (_handsInsideTheMap != Handedness.Left)
                    {
                        _handsInsideTheMap = Handedness.None;
                    }
                }
                else if (handedness == Handedness.Left)
                {
                    if (_handsInsideTheMap != Handedness.Right)
                    {
                        _handsInsideTheMap = Handedness.None;
                    }
                }
            }
        }
        

        /// <summary>
        /// Anchors the drag by storing the map coordinates under the wrist chaser and its world
        /// position, the starting point for smoothing and speed.
        /// </summary>
        private void InitializeScroll(ChaserColidersStatus wristChaser)
        {
            var tipPosition = wristChaser.transform.position;
            ActiveMap.Current.GetCoordsByWorldPosition(tipPosition, out _initLon, out _initLat);
            _prevHandPos = tipPosition;
        }

        private void MapUpdate()
        {
            // 네트워크 컨트롤러 이면서 true가 아닐때 
            if (_ownershipManager && !_ownershipManager.IsTrueOwner)
            {
                return;
            }
            
            // With no hand grabbing, a Scrolling drag is handed to MapEndScrolling to start
            // coasting, and a finished one returns ownership, clears both histories and goes back
            // to Idle.
            if (_handsInsideTheMap == Handedness.None)
            {
                if (currentMapInteractionState == MapInteractionState.Scrolling)
                {
                    MapEndScrolling();
                }
                else if (currentMapInteractionState == MapInteractionState.FinishedScrolling)
                {
                    if (_ownershipManager && _ownershipManager.IsOwner)
                    {
                        _ownershipManager.ReturnOwnership(this);
                    }
                    
                    _velocityHistory.Clear();
                    _scrollHistory.Clear();
                    currentMapInteractionState = MapInteractionState.Idle;
                }
                return;
            }
            if (currentMapInteractionState == MapInteractionState.Scrolling || currentMapInteractionState == MapInteractionState.VelocityScrolling)
            {
                // 오너십이 있거나 네트워크 컨트롤러가 없으면 스크롤링이 가능하다 
                if (_ownershipManager?.IsTrueOwner ?? true)
                {
                    _currentWristChaser = _handsInsideTheMap == Handedness.Right ? rightWristChaser : leftWristChaser;
                    var wristChaserPos = _currentWristChaser.transform.position;
                    // When the driving hand has switched, the drag is re-anchored on the new wrist
                    // and this frame moves nothing.
                    if (_initialWristChaser != _currentWristChaser)
                    {
                        _initialWristChaser = _currentWristChaser;
                        InitializeScroll(_initialWristChaser);
                        return;
                    }
                    // Smoothing runs from the last smoothed position, not the raw one, since
                    // _prevHandPos is set to the smoothed result below.
                    var targetPosition = _smoothingLogic?.SmoothPosition(_prevHandPos, wristChaserPos, moveLerpTime, Time.deltaTime);
                    if (targetPosition == null) return;
                    ActiveMap.Current.GetCoordsByWorldPosition(targetPosition.Value, out var newLon, out var newLat);

                    // 중심점 계산해서 변화값 만들고
                    ActiveMap.Current.GetPosition(out var centerLon, out var centerLat);

                    // Anchor minus current coordinates is added to the centre: anchor lon 10.0
                    // with lon 10.2 now under the hand gives -0.2, and a value of 25 would be
                    // clamped to 10.
                    var lonDifferential = _initLon - newLon;
                    var latDifferential = _initLat - newLat;

                    lonDifferential = Math.Clamp(lonDifferential, -10, 10);
                    latDifferential = Math.Clamp(latDifferential, -10, 10);
                    ActiveMap.Current.SetPosition(centerLon + lonDifferential, centerLat + latDifferential);
                    
                    // Speed is the raw wrist travel since the previous smoothed position divided
                    // by the frame time.
                    _velocityHistory.Enqueue((wristChaserPos - _prevHandPos).magnitude / Time.deltaTime); 
                    _scrollHistory.Enqueue((lonDifferential, latDifferential));

                    // Keeps only the last ten frames; both queues drop their oldest entry
                    // together.
                    if (_velocityHistory.Count > FrameHistoryCount)
                    {
                        _velocityHistory.Dequeue();
                        _scrollHistory.Dequeue();
                    }

                    _prevHandPos = targetPosition.Value;
                }
            }
        }

        /// <summary>
        /// Averages the recorded frames while emptying both queues, then coasts with that average:
        /// speeds 1, 2 and 3 average to 2, which is then clamped to maxVelocity. It dequeues count
        /// entries from each queue, so both must hold the same number.
        /// </summary>
        private void MapEndScrolling()
        {
            currentMapInteractionState = MapInteractionState.VelocityScrolling;

            if (_velocityHistory.Count == 0)
            {
                currentMapInteractionState = MapInteractionState.FinishedScrolling;
                return;
            }
            
            var count = _velocityHistory.Count;
            float velocity = 0f;
            double latDelta = 0d;
            double lonDelta = 0d;
                
            for (var i = 0; i < count; i++)
            {
                velocity += _velocityHistory.Dequeue();
                var swipe = _scrollHistory.Dequeue();
                lonDelta += swipe.lonDelta;
                latDelta += swipe.latDelta;
            }
                
            velocity /= count;
            latDelta /= count;
            lonDelta /= count;
            
            velocity = Mathf.Clamp(velocity, 0, maxVelocity);
            VelocityScroll = StartCoroutine(VelocityMapScroll(velocity, latDelta, lonDelta)); 
        }
        
        /// <summary>
        /// Each frame first shrinks step and speed by the damping, then moves the map by the step.
        /// Speed only decides how long this lasts: with speed 1 and damping 0.5 it falls to 0.5,
        /// 0.25 and so on, stopping after six moves when 0.015625 is below 0.02. Leaving
        /// VelocityScrolling also ends the loop, and the last line sets FinishedScrolling either
        /// way.
        /// </summary>
        private IEnumerator VelocityMapScroll(float velocity, double latDelta, double lonDelta)
        {
            while (velocity > VelocityThreshold && currentMapInteractionState == MapInteractionState.VelocityScrolling)
            {
                latDelta *= (1f - this.velocityScrollDampFactor);
                lonDelta *= (1f - this.velocityScrollDampFactor); 
                velocity *= (1f - this.velocityScrollDampFactor);
                
                ActiveMap.Current.GetPosition(out var x, out var y);

                var newX = x + lonDelta;
                var newY = y + latDelta;
                ActiveMap.Current.SetPosition(newX, newY);
                yield return null;
            }
            
            currentMapInteractionState = MapInteractionState.FinishedScrolling;
        }
        
        /// <summary>
        /// Expects a key-side name, e.g. "X-Right" adds key X to the right-hand dictionary; any
        /// side other than Right goes to the left one, and a string with no '-' throws on
        /// chaserInfo[1]. A key already present is ignored, so counts stay per distinct fingertip.
        /// </summary>
        public void OnAddToHandDict(string chaserString, SolverHandler chaserSolver)
        {
            var chaserInfo = chaserString.Split('-');

            if (chaserInfo[1] == "Right")
            {
                if (_rightHandSolverDictionary.ContainsKey(chaserInfo[0])) return;

                _rightHandSolverDictionary.Add(chaserInfo[0], chaserSolver);

            }
            else
            {
                if (_leftHandSolverDictionary.ContainsKey(chaserInfo[0])) return;

                _leftHandSolverDictionary.Add(chaserInfo[0], chaserSolver);

            }
        }

        /// <summary>
        /// Uses the same key-side format as OnAddToHandDict; removing a key that is not present
        /// changes nothing.
        /// </summary>
        public void OnRemoveToHandDict(string chaserString, SolverHandler chaserSolver)
        {
            var chaserInfo = chaserString.Split('-');

            if (chaserInfo[1] == "Right")
            {
                _rightHandSolverDictionary.Remove(chaserInfo[0]);
            }
            else
            {
                _leftHandSolverDictionary.Remove(chaserInfo[0]);
            }
        }

        /// <summary>
        /// Idle until a grab; AwaitingOwnership while a request is pending; Scrolling while
        /// dragging; VelocityScrolling while coasting; FinishedScrolling until MapUpdate returns
        /// ownership and resets to Idle.
        /// </summary>
        public enum MapInteractionState
        {
            Idle,
            AwaitingOwnership,
            Scrolling,
            VelocityScrolling,
            FinishedScrolling
        }
        
        private static Lazy<ILogger> _loggerLazy = new (() => ZLog.GetLogger<MapScrollController>());
        private static ILogger Logger => _loggerLazy.Value;
        
        /// <summary>
        /// Runs at subsystem registration before a play session; if a logger was already created,
        /// the lazy is replaced so a new one is fetched on next use.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void OnRuntimeInitializeOnLoadMethod()
        {
            if (_loggerLazy.IsValueCreated)
                _loggerLazy = new Lazy<ILogger>(() => ZLog.GetLogger<MapScrollController>());
        }
    }
    
}

/*
 * Slides a pre-assembled part outward along a local offset as a tracked hand's index tip comes
 * near, and lets the part be grabbed only once it has moved far enough. InitializeAsync subscribes
 * to hand-manager and attachable events, waits for the part to attach, disables its manipulation
 * and starts SetProximityBehaviourAsync. That method computes the target offset once, through a
 * static task shared by every instance, and starts one TrackHandAsync loop per hand. Each loop
 * writes a 0–1 proximity value every frame, and Update reads it to move, tint and unlock the part.
 * When no hand is near, Reset tweens the part back; grabbing, detaching or resetting the part ends
 * everything through Dispose.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Cysharp.Threading.Tasks;
using DG.Tweening;
using CalriNia.Assembly.Core;
using CalriNia.Assembly.InputFeatures;
using CalriNia.Assembly.Utilities;
using Microsoft.MixedReality.Toolkit.Utilities;
using UnityEngine;
using UnityEngine.Events;

using static CalriNia.Assembly.Utilities.ColorHelper;

namespace CalriNia.Assembly.Attachments
{
    public class ProximityTarget : MonoBehaviour, IDisposable
    {
        /// <summary>
        /// Mean of the part's mesh bound extents, set in DetermineProximityPositionsAsync. It
        /// scales both proximity distances, so a larger part reacts from farther away.
        /// </summary>
        [SerializeField] private float _preassembledMeanExtent = default;                                                           
        /// <summary>
        /// x is the distance, in mean extents, at which proximity is full, and y the distance at
        /// which it starts. With a mean extent of 0.05 and the default (2, 3), proximity runs from
        /// 0.15 down to 0.1.
        /// </summary>
        [SerializeField] private Vector2 _minMaxProximityDistanceInMeanExtents = default;                                           
        [SerializeField] private Attachable _rootAttachable;                                                                        
        [SerializeField] private Attachable _preassembledAttachable;                                                                
        /// <summary>
        /// One flag per hand, left at index 0 and right at index 1, because the code indexes it
        /// with (int)Handedness - 1.
        /// </summary>
        [SerializeField] private bool[] _hasHandProximity = new bool[2];                                                            
        [SerializeField, Range(0f, 1f)] private float _interactionThresholdPercentage = 0.85f;                                      
        [SerializeField] private Ease _colorFadeEase = Ease.InCubic;                                                               
        private readonly Vector2 _defaultMinMaxProximityDistance = new Vector2(2f, 3f);
        [SerializeField] private Ease _movementEase = Ease.InOutSine;                                                                 
        [SerializeField] private float _positionResetDuration = 0.5f;                                                               
        [SerializeField] private float _animationMoveSpeed = 5f;

        private AttachableCounterPartBase _sourceIndicator;
        [SerializeField] private Transform _targetIndicator;                                                                        
        /// <summary>
        /// Closest distance recorded by whichever hand last drove the proximity value. It is used
        /// to let the nearer of two hands win.
        /// </summary>
        [SerializeField] private float _handDistance;                                                                           
        /// <summary>
        /// Hands that currently have a TrackHandAsync loop running. It holds None, Left, Right or
        /// Both.
        /// </summary>
        [SerializeField] private Handedness _trackedHands = Handedness.None;                                                        
        /// <summary>
        /// Raw closeness in 0–1 written by the hand loops, where 1 means the hand is at or inside
        /// the minimum distance.
        /// </summary>
        [SerializeField] private float _proximityPercentage = 0f;                                                                   
        [SerializeField] private float _easedProximityPercentage = 0f;                                                              
        /// <summary>
        /// How far the part has actually travelled toward its target in 0–1. CanBeGrabbed compares
        /// this value against the threshold.
        /// </summary>
        [SerializeField] private float _movementProgress = 0f;                                                                      
        [SerializeField] private float _totalLocalDistance = default;                                                               
        [field: SerializeField] public bool ShowGizmos { get; internal set; } = true;

        private UniTask _resetTweenTask;
        private CancellationTokenSource _resetCTS;

        /// <summary>
        /// Static, so it is shared by all ProximityTargets. Each instance waits for a running
        /// determination before starting its own, which makes them run one after another.
        /// </summary>
        private static Task _targetDeterminationTask;

        /// <summary>
        /// Destroy-bound token used by the waits and hand loops so that they stop when the
        /// component goes away.
        /// </summary>
        private CancellationToken _triggerOnDestroyedToken;

        /// <summary>
        /// Same condition that SetProximityBehaviourAsync waits for: the proxy exists and syncs,
        /// and the part is not animating.
        /// </summary>
        private bool PreassembledNotMoving => _preassembledAttachable.Proxy != null && _preassembledAttachable.Proxy.IsSyncing && !_preassembledAttachable.IsAnimating;
        private bool BaseInitialized => IsInitialized && HasValidProximityTarget;

        /// <summary>
        /// Threshold passed through the color-fade ease. With the defaults, InCubic gives 0.85³ ≈
        /// 0.614, so the part becomes grabbable at about 61% of its travel.
        /// </summary>
        public float InteractionThresholdPercentage => DOVirtual.EasedValue(0f, 1f, _interactionThresholdPercentage, _colorFadeEase);
        public bool CanBeGrabbed => _movementProgress >= InteractionThresholdPercentage;                                            
        public Attachable RootAttachable => _rootAttachable;
        [field: SerializeField] public Vector3 DefaultAttachedLocalPos { get; private set; } = Vector3.zero;
        [field: SerializeField] public Vector3 TargetAttachedLocalPos { get; private set; } = Vector3.zero;                         
        /// <summary>
        /// True while the hand manager reports an empty hand. Update makes no movement without it.
        /// </summary>
        public bool IsTrackingHands => Singleton<CustomHandManager>.Instance.HasEmptyHand;                                          
        [field: SerializeField] public bool IsResetting { get; private set; } = false;
        [field: SerializeField] public bool IsInitialized { get; private set; } = false;
        public bool HasValidProximityTarget => _targetIndicator != null;                                                             
        public bool IsRootAttached => _rootAttachable.IsAttached;                                                                   
        [field: SerializeField] public bool IsProximityEnabled { get; private set; } = false;
        /// <summary>
        /// True if either hand is within range in the last frame it was checked.
        /// </summary>
        public bool IsProximityActive => _hasHandProximity.Any(x => x == true);                                           
        internal bool IsLockedGlobal => AppManager.CurrentAssemblyData.AttachmentManager.IsLockedGlobal;

        public async Task InitializeAsync(PreassembledPartsProxy proxy, Attachable preassembledAttachable)
        {
            // The reset source and destroy token must exist before any event handler or loop can
            // use them.
            _resetCTS = new CancellationTokenSource();
            _triggerOnDestroyedToken = this.GetCancellationTokenOnDestroy();
            _minMaxProximityDistanceInMeanExtents = _defaultMinMaxProximityDistance;
            _rootAttachable = proxy.TargetAttachable;
            _preassembledAttachable = preassembledAttachable;

            // Climbs nested proxies so that the root is the outermost attachable, not just the one
            // the proxy targets directly.
            while (_rootAttachable.GetComponentInParent<PreassembledPartsProxy>()) { _rootAttachable = _rootAttachable.GetComponentInParent<PreassembledPartsProxy>().TargetAttachable; }

            Singleton<CustomHandManager>.Instance.HandActivated += HandManager_HandActivated;
            Singleton<CustomHandManager>.Instance.HandLost += HandManager_HandLost;

            _preassembledAttachable.Grabber.GrabStarted.AddListener(CustomGrabber_GrabStarted);
            _preassembledAttachable.Grabber.TryingToManipulateStarted.AddListener(CustomGrabber_TryingToManipulateStarted);

            _preassembledAttachable.Detached += Attachable_OnDetached;
            _preassembledAttachable.Reset += Attachable_OnReset;
            _preassembledAttachable.LockStateChanged += Attachable_LockStateChanged;
            _rootAttachable.Attached += Attachable_OnAttached;

            // Event hooks are in place before this wait. Destroying the object cancels the wait,
            // and then IsInitialized stays false.
            await UniTask.WaitUntil(() => preassembledAttachable.IsAttached, PlayerLoopTiming.Update, _triggerOnDestroyedToken);

            // The part must not be grabbed until proximity has slid it out. Any manipulation
            // already in progress is ended here.
            _preassembledAttachable.Grabber.SetManipulationEnabledState(false);
            _preassembledAttachable.Grabber.ForceEndManipulation(Handedness.Both);

            // Proximity is allowed unless the part locks after attachment and the global lock is
            // on as well. The call is not awaited and continues on later frames.
            SetProximityBehaviourAsync(!preassembledAttachable.IsLockedAfterAttachment || !IsLockedGlobal);

            IsInitialized = true;
        }
        private async Task DetermineProximityPositionsAsync(CancellationToken ct)
        {
            Debug.Log($"Generating Target Proximity Position for <i>\"{name}\"</i>..", gameObject);

            // The counterpart the part attached to serves as the "home" reference; its local
            // position is the rest position.
            _sourceIndicator = _preassembledAttachable.TargetCounterPart;
            DefaultAttachedLocalPos = _sourceIndicator.transform.localPosition;

            // The offset is measured from a properly seated part. The method waits for a running
            // animation, or otherwise tweens the part there in 0.25 s; cancellation kills those
            // tweens.
            if (!_preassembledAttachable.IsAlignedWithTargetPosition)
            {
                if(_preassembledAttachable.IsAnimating)
                {
                    await UniTask.WaitUntil(() => !_preassembledAttachable.IsAnimating, PlayerLoopTiming.Update, ct);
                } 
                else
                {
                    Debug.LogWarning($"Default Proximity Pose could not be reached - Starting Tween for proper alignment of the Pre-assembled part..", _preassembledAttachable.gameObject);

                    await UniTask.WhenAll(_preassembledAttachable.transform.DOLocalRotateQuaternion(_preassembledAttachable.TargetCounterPart.transform.localRotation, 0.25f).ToUniTask(TweenCancelBehaviour.Kill, ct),
                                          _preassembledAttachable.transform.DOMove(_preassembledAttachable.TargetCounterPart.transform.localPosition, 0.25f).ToUniTask(TweenCancelBehaviour.Kill, ct));
                }
            }
            // Snaps exactly to the rest position and syncs physics, so the values below start from
            // a known pose.
            _preassembledAttachable.transform.localPosition = DefaultAttachedLocalPos;
            Physics.SyncTransforms();

            MixedRealityPose proximityTargetPose = _sourceIndicator.ProximityPoseData.ProximityTargetPose;
            // Pose data may supply its own distance range; otherwise (2, 3) mean extents is used.
            _minMaxProximityDistanceInMeanExtents = _sourceIndicator.ProximityPoseData.HasMinMaxProximity ? _sourceIndicator.ProximityPoseData.MinMaxProximityDistanceInMeanExtents : _defaultMinMaxProximityDistance;

            Transform baseTransform = _sourceIndicator.transform;
            // The target is the rest position shifted by the pose offset, in the same local space.
            TargetAttachedLocalPos = (DefaultAttachedLocalPos + proximityTargetPose.Position);

            // The indicator is a child of the counterpart with the proximity pose applied locally,
            // so it follows the counterpart as it moves.
            _targetIndicator = new GameObject().transform;                                    
            _targetIndicator.SetParent(baseTransform);
            _targetIndicator.SetLocalPositionAndRotation(Vector3.zero, Quaternion.identity);
            _targetIndicator.name = $"{_preassembledAttachable.GroupID}_ProximityTargetIndicator";
            _targetIndicator.transform.ApplyLocalPoseToTransform(proximityTargetPose);

            // Full travel length, which Update uses to turn the part's current distance into
            // _movementProgress.
            _totalLocalDistance = Vector3.Distance(DefaultAttachedLocalPos, TargetAttachedLocalPos);

            if (_preassembledAttachable.TryGetComponent(out MeshFilter meshFilter) && meshFilter.sharedMesh != null)
            {
                // Uses mesh-space bounds. If there is no mesh, the extent keeps its previous value
                // and an error is logged.
                _preassembledMeanExtent = meshFilter.sharedMesh.bounds.extents.Mean();
            } else {
                Debug.LogError("Could not determine the Mean bounds average..", _preassembledAttachable);
            }

                await Task.Yield();
        }
        private void Attachable_OnAttached(object sender, Attachable e) { _preassembledAttachable.ResetColor(); }
        private void Attachable_LockStateChanged(object sender, bool newState) { SetProximityBehaviourAsync(!newState); }
        private async Task SetProximityBehaviourAsync(bool allowed)
        {
            // Proximity is off while waiting, so Update leaves the part alone until the proxy
            // syncs and no animation runs.
            IsProximityEnabled = false;
            await UniTask.WaitUntil(() => _preassembledAttachable.Proxy != null && _preassembledAttachable.Proxy.IsSyncing && !_preassembledAttachable.IsAnimating, PlayerLoopTiming.Update, _triggerOnDestroyedToken);

            IsProximityEnabled = allowed;

            if (IsProximityEnabled)
            {
                if (!HasValidProximityTarget)
                {
                    // A null or finished shared task needs no wait; only a determination still in
                    // progress from another instance is awaited.
                    if (!(_targetDeterminationTask?.IsCompleted ?? true))
                    {
                        try { await UniTask.WaitUntil(() => _targetDeterminationTask.IsCompleted, PlayerLoopTiming.Update, _triggerOnDestroyedToken); }
                        catch (OperationCanceledException) { Debug.Log($"Cancelled waiting for Target Determination Task..", gameObject != null ? gameObject : null); }
                    }

                    // Runs only while this instance has no target indicator, so the positions are
                    // computed once per ProximityTarget.
                    _targetDeterminationTask = DetermineProximityPositionsAsync(_triggerOnDestroyedToken);

                    try { await _targetDeterminationTask; }
                    catch (OperationCanceledException) { Debug.LogWarning($"Cancelled Target Determination Task..", gameObject != null ? gameObject : null); }
                }

                try
                {
                    // Starts a loop only for a hand not already tracked, which avoids two loops
                    // for the same hand.
                    if (!_trackedHands.HasFlag(Handedness.Left))  { TrackHandAsync(Singleton<CustomHandManager>.Instance.GetHandReference(Handedness.Left),  _triggerOnDestroyedToken); }
                    if (!_trackedHands.HasFlag(Handedness.Right)) { TrackHandAsync(Singleton<CustomHandManager>.Instance.GetHandReference(Handedness.Right), _triggerOnDestroyedToken); }
                } 
                catch (OperationCanceledException) { Debug.LogWarning($"Cancelled Hand Proximity Tracking..", gameObject != null ? gameObject : null); }

                // Enabled proximity starts the part in the disabled tint; Update then fades it by
                // proximity. When not allowed, the normal color comes back.
                _preassembledAttachable.SetColor(DisabledColor);
            }
            else
                _preassembledAttachable.ResetColor();
        }
        /// <summary>
        /// Shown when the user tries to grab the still-locked part, unless everything is globally
        /// locked.
        /// </summary>
        private void CustomGrabber_TryingToManipulateStarted(CustomHand hand) { if (!IsLockedGlobal) Singleton<AppManager>.Instance.ShowToastAsync("Grab pre-assembled parts while they moved all the way out", Color.white); }
        /// <summary>
        /// Grabbing, detaching or resetting the part each ends proximity behaviour for good.
        /// </summary>
        private void CustomGrabber_GrabStarted(CustomHand hand) { Dispose(); }
        private void Attachable_OnDetached(object sender, Attachable attachable) { Dispose(); }
        private void Attachable_OnReset(object sender, Attachable attachable) { Dispose(); }
        private void HandManager_HandActivated(CustomHand hand)
        {
            // Hand events before initialization are ignored. SetProximityBehaviourAsync starts
            // those loops itself.
            if (!IsInitialized || _trackedHands.HasFlag(hand.Handedness)) { return; }
            TrackHandAsync(hand, this.GetCancellationTokenOnDestroy());
        }
        private void HandManager_HandLost(CustomHand hand)
        {
            // Clears this hand's flag only while some proximity is active, so the part can reset
            // if the other hand is also away.
            if (IsProximityActive) { _hasHandProximity[(int)hand.Handedness - 1] = false; return; }
        }
        private async void TrackHandAsync(CustomHand hand, CancellationToken ct)
        {
            // Only Left or Right map onto the two-slot flag array; any other handedness is
            // ignored.
            if (hand.Handedness != Handedness.Left && hand.Handedness != Handedness.Right) { return; }

            Handedness handedness = hand.Handedness;
            Handedness oppositeHand = GetOppositeHand(handedness);
            // Adds this hand to the tracked set. If only the opposite hand was tracked the set
            // becomes Both; otherwise it becomes just this hand.
            _trackedHands = _trackedHands == oppositeHand ? Handedness.Both : handedness;

            try
            {
                // Waits until the component is initialized and has a target indicator.
                // Cancellation exits quietly.
                await UniTask.WaitUntil(() => IsInitialized && HasValidProximityTarget, PlayerLoopTiming.Update, ct);
                if (ct.IsCancellationRequested) { Debug.Log($"Hand Tracking initialization for the ProximityTarget <i>\"{name}\"</i> was canceled by a Token..", gameObject); return; }
            }
            catch(Exception e) 
            {
                if (e is OperationCanceledException) { Debug.Log($"Hand Tracking initialization for a ProximityTarget was canceled by a Token.."); return; }
                Debug.LogWarning($"Could not initialize Hand Tracking for a ProximityTarget:\n{e.AggregateMessages()}"); 
            }

            while (IsInitialized && _preassembledAttachable.IsAttached && hand.IsVisible && ((handedness == Handedness.Left || handedness == Handedness.Right) && !ct.IsCancellationRequested)) 
            {
                // Outer radius of influence. For example, a 0.05 mean extent times 3 gives 0.15.
                float extent = _preassembledMeanExtent * _minMaxProximityDistanceInMeanExtents.y;

                if (HasValidProximityTarget)
                {
                    float minDistance, distanceToTargetIndicator, distanceToSourceIndicator, distanceToPreassembledIndicator;

                    distanceToTargetIndicator = (hand.IndexTipPosition - _targetIndicator.transform.position).magnitude;
                    distanceToSourceIndicator = (hand.IndexTipPosition - _sourceIndicator.transform.position).magnitude;
                    distanceToPreassembledIndicator = (hand.IndexTipPosition - _preassembledAttachable.CenterPoint.transform.position).magnitude;

                    // Uses the closest of the target indicator, the rest indicator and the part's
                    // center, so the hand counts along the whole path of the part.
                    minDistance = Mathf.Min(distanceToTargetIndicator, Mathf.Min(distanceToPreassembledIndicator, distanceToSourceIndicator));

                    bool hasProximity = minDistance <= extent;
                    _hasHandProximity[(int)handedness - 1] = hasProximity;

                    if (!hasProximity)                                                                                                                                           
                    {                                                                                                                                                           
                        if (!IsInitialized) { break; }
                        // Out of range: once no hand has proximity, a displaced part gets a reset.
                        // The loop then keeps polling.
                        if (!IsProximityActive && !IsResetting && !ct.IsCancellationRequested && transform.localPosition != DefaultAttachedLocalPos) { Reset(); await Task.Yield(); }
                        await Task.Yield();

                        continue;                                                                                                                                               
                    }
                    else if (hand.IsGrabbing)                                                                                                                                    
                    {
                        // A grabbing hand leaves the tracked set. When no hand remains, tracking
                        // resumes after the grab ends; otherwise this hand's loop keeps polling
                        // without driving the value.
                        _trackedHands = _trackedHands == Handedness.Both ? oppositeHand : Handedness.None;

                        if (_trackedHands == Handedness.None)
                        {
                            RestartTrackingAfterGrabbingDoneAsync(hand, ct);
                            break;
                        }
                        else
                            await Task.Yield();

                        continue;
                    }
                    else _trackedHands = _trackedHands.HasFlag(oppositeHand) ? Handedness.Both : handedness;                                                              

                    // With both hands tracked, this hand yields to the other hand when the other
                    // is closer to the target indicator. The nearer hand thus sets the proximity
                    // value.
                    if (_trackedHands == Handedness.Both && minDistance > _handDistance) 
                    {
                        float oppositeHandDistance = (Singleton<CustomHandManager>.Instance.GetHandReference(oppositeHand).IndexTipPosition - _targetIndicator.transform.position).magnitude;
                        if (oppositeHandDistance < minDistance) { await Task.Yield(); continue; }
                    }

                    _handDistance = minDistance;

                    float minProximity = _preassembledMeanExtent * _minMaxProximityDistanceInMeanExtents.x;
                    // Clamping limits proximity to 0–1. The inversion makes it 1 at or inside
                    // minProximity and 0 at or beyond extent; a hand at 0.3 with extent 0.15 gives
                    // 0.
                    float clampedHandDistance = Mathf.Clamp(minDistance, minProximity, extent);

                    _proximityPercentage = 1f - clampedHandDistance.RemapRange(minProximity, extent, 0f, 1f);

                    await UniTask.Yield();
                }
                else
                {
                    Debug.LogWarning("No valid Indicators!", gameObject);
                    break;
                }
            }
            // On exit this hand leaves the tracked set: Both becomes the opposite hand, and a
            // single hand becomes None.
            _trackedHands = _trackedHands == Handedness.Both ? oppositeHand : Handedness.None;
            // A loop that ends without cancellation while still initialized, for example when the
            // hand is no longer visible, sends the part back.
            if (!ct.IsCancellationRequested && IsInitialized) { Reset(); }
        }

        /// <summary>
        /// Waits for the grab to end, then starts a new loop for the same hand.
        /// </summary>
        private async void RestartTrackingAfterGrabbingDoneAsync(CustomHand hand, CancellationToken ct)
        {
            try { await UniTask.WaitUntil(() => !hand.IsGrabbing, PlayerLoopTiming.Update, ct); }
            catch (OperationCanceledException) { Debug.Log($"Cancelled waiting for the Hand not grabbing anymore..", gameObject && gameObject != null ? gameObject : null); }

            TrackHandAsync(hand, ct);
        }

        private void Update()
        {
            // Nothing moves before initialization, while the part is held, or once it is no longer
            // pre-assembled.
            if (!IsInitialized || _preassembledAttachable.IsGrabbed || !_preassembledAttachable.IsPreAssembled) { return; }

            if (HasValidProximityTarget && IsProximityEnabled)
            {
                if (_trackedHands == Handedness.None || !IsTrackingHands || !IsProximityActive) { return; }
                // A hand coming back during a reset cancels that tween. Movement resumes next
                // frame from where the tween stopped.
                if (IsResetting) { _resetCTS.Cancel(); return; }

                _easedProximityPercentage = DOVirtual.EasedValue(0f, 1f, _proximityPercentage, _movementEase);

                Vector3 targetPosition = Vector3.Lerp(DefaultAttachedLocalPos, TargetAttachedLocalPos, _easedProximityPercentage);
                float speed = _animationMoveSpeed * Time.deltaTime;
                Transform preassembledAttachableTransform = _preassembledAttachable.transform;
                // Exponential smoothing. At 60 fps, 5 × 1/60 ≈ 0.083, so the part closes about 8%
                // of the remaining gap each frame.
                preassembledAttachableTransform.localPosition = Vector3.Lerp(preassembledAttachableTransform.localPosition, targetPosition, speed);
                float distanceTotarget = (_sourceIndicator.transform.position - _preassembledAttachable.transform.position).magnitude;

                // Distance from the rest indicator over the full travel, so 0 is at rest and 1 is
                // fully out.
                _movementProgress = distanceTotarget.RemapRange(0f, _totalLocalDistance, 0, 1f);

                _preassembledAttachable.SetColor(DisabledColor, null, _proximityPercentage, _colorFadeEase);

                // Writes only on a mismatch, that is disabled while grabbable or enabled while not
                // grabbable, so the state isn't set every frame.
                if (_preassembledAttachable.Grabber.IsManipulationDisabled == CanBeGrabbed) { _preassembledAttachable.Grabber.SetManipulationEnabledState(CanBeGrabbed); }
            }
        }

        private async void Reset()
        {
            // A reset is refused when not initialized, when one is already running, or when the
            // part has left its proxy; the pending reset token is cancelled.
            if (!IsInitialized || IsResetting || transform.parent != _preassembledAttachable.Proxy.transform) { _resetCTS.Cancel(); return; }

            // A hand is still tracked and the part is already at rest, so there is nothing to
            // undo.
            if (_trackedHands != Handedness.None && _preassembledAttachable.transform.localPosition == DefaultAttachedLocalPos && _preassembledAttachable != null) { return; }

            _resetTweenTask = ResetAnimationTweenTask(_resetCTS.Token);

            try
            {
                IsResetting = true;
                await _resetTweenTask;
            }
            catch (Exception e)
            {
                // Cancellation by this component's own token is expected, for example from Update.
                // The finally block still runs after this return.
                if (e is OperationCanceledException oCE && oCE.CancellationToken == _resetCTS.Token) { Debug.Log("Proximity Reset cancelled by Token..", gameObject); return; }

                Debug.LogError($"Could not Reset the Proximity progress:\n{e.AggregateMessages()}", gameObject != null ? gameObject : null);
            }
            finally
            {
                IsResetting = false;
                // A cancelled token source cannot be reused, so a fresh one is made for the next
                // reset.
                _resetCTS.Dispose();
                _resetCTS = new CancellationTokenSource();
            }
        }
        private UniTask ResetAnimationTweenTask(CancellationToken ct)
        {
            Vector3 startPos = _preassembledAttachable.transform.localPosition;
            float startProximity = _proximityPercentage;
            float startEasedProximity = _easedProximityPercentage;
            // Duration scales with how far out the part is: a progress of 0.6 and 0.5 s give 0.3
            // s, and a part at rest gets 0 s.
            float resetDuration = _movementProgress * _positionResetDuration;
            // x runs from 1 down to 0 and scales the starting values down to zero.
            return DOVirtual.Float(1f, 0f, resetDuration, (float x) =>
            {
                if (float.IsNaN(x))
                {
                    Debug.LogWarning($"The determined eased reset progress is Not a Number..\nPlease ensure there is a proper Proximity Target Pose defined in the VIPRA model!", gameObject);
                    x = 0f;
                }
                _proximityPercentage = startProximity * x;

                float easedTweenProgress = DOVirtual.EasedValue(0f, 1f, x, _movementEase);
                float easedColorFade = DOVirtual.EasedValue(0f, 1f, x, _colorFadeEase);

                // At x = 1 the part stays at its start, and at x = 0 the eased value is 0, so the
                // lerp reaches the rest position.
                _preassembledAttachable.transform.localPosition = Vector3.Lerp(startPos, DefaultAttachedLocalPos, 1f - easedTweenProgress); _easedProximityPercentage = startEasedProximity * x;
                // Progress follows the shrinking eased value, so CanBeGrabbed turns false partway
                // through the reset.
                _movementProgress = _easedProximityPercentage;

                if (IsProximityEnabled)
                {                                                                                                          
                    // The color fades back as the tween runs, with a different second argument
                    // depending on whether the root is attached.
                    if (IsRootAttached) _preassembledAttachable.SetColor(null, null, 1f - easedColorFade, _colorFadeEase);
                    else _preassembledAttachable.SetColor(null, DisabledColor, 1f - easedColorFade, _colorFadeEase);
                }
            }).ToUniTask(TweenCancelBehaviour.Kill, ct);
        }

        public async void Dispose()
        {
            if (!IsInitialized) { return; }

            // Cleared first, so repeated calls return early and the hand loops and Update stop
            // acting at once.
            IsInitialized = false;                                                           
            _preassembledAttachable.Grabber.SetManipulationEnabledState(false);

            Debug.Log($"Disposing ProximityTarget on <i>\"{name}\"</i>..", gameObject);

            UnsubscribeEvents();

            if (IsResetting)
            {
                // A running reset is cancelled, and disposal waits for its finally block so the
                // part isn't moved while being detached.
                _resetCTS.Cancel();
                await UniTask.WaitUntil(() => !IsResetting, PlayerLoopTiming.Update); 
            }

            if (_preassembledAttachable != null)
            {
                // A part that was forced to detach is waited on, and may be destroyed by then,
                // hence the second null check.
                if (_preassembledAttachable.IsAttached && _preassembledAttachable.ForceDetach())
                {
                    await UniTask.WaitUntil(() => !_preassembledAttachable.IsAttached, PlayerLoopTiming.Update);

                    if(_preassembledAttachable == null) { return; }
                }
                // Manipulation comes back only if it is currently off, and the normal color is
                // restored.
                if (_preassembledAttachable.Grabber.IsManipulationDisabled)
                {
                    Debug.Log("<i>Re-enabling Manipulation..</i>", _preassembledAttachable.gameObject);
                    _preassembledAttachable.Grabber.SetManipulationEnabledState(true);
                }
                _preassembledAttachable.ResetColor();
            }

            if (_rootAttachable != null && !_rootAttachable.IsPreAssembled) 
            {
                // The root is grabbable when it is detached, or attached without locking. It is
                // left untouched while the root itself is pre-assembled.
                _rootAttachable.Grabber.SetManipulationEnabledState(!_rootAttachable.IsAttached || (_rootAttachable.IsAttached && !_rootAttachable.IsLockedAfterAttachment));
            }

            // Waits one frame before destroying the indicator and this component. Destroy(this)
            // removes only the component, not the GameObject.
            await Task.Yield();

            if(HasValidProximityTarget) 
            { 
                Destroy(_targetIndicator.gameObject); 
            }

            Destroy(this);
        }

        private void UnsubscribeEvents()
        {
            // The singleton is checked first because it may already be gone during teardown.
            if (Singleton<CustomHandManager>.Instance) { Singleton<CustomHandManager>.Instance.HandActivated -= HandManager_HandActivated; Singleton<CustomHandManager>.Instance.HandLost -= HandManager_HandLost; }

            if(_preassembledAttachable != null)
            {
                _preassembledAttachable.Grabber.GrabStarted.RemoveListener(CustomGrabber_GrabStarted);

                _preassembledAttachable.Detached -= Attachable_OnDetached;
                _preassembledAttachable.Reset -= Attachable_OnReset;
                _preassembledAttachable.LockStateChanged -= Attachable_LockStateChanged;
            }

            if (_rootAttachable != null) { _rootAttachable.Attached -= Attachable_OnAttached; }
        }
        
        /// <summary>
        /// Covers destruction without a prior Dispose, and cancels any reset that is still running.
        /// </summary>
        private void OnDestroy()
        {
            if (IsInitialized){ Dispose(); }
            if (IsResetting) { _resetCTS.Cancel(); }
        }

        /// <summary>
        /// Swaps Left and Right. Both, None and any other value come back unchanged, which
        /// TrackHandAsync relies on when it combines hands.
        /// </summary>
        public static Handedness GetOppositeHand(Handedness handedness) => handedness == Handedness.Left ? Handedness.Right : handedness == Handedness.Right ? Handedness.Left : handedness;
    }
}

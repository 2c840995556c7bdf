/*
 * Drives a hand-held screwdriver tool. A screw that touches the tip is attached and kept aligned
 * to it. Screwing starts when the tip carrying that screw enters a matching counterpart, and it
 * finishes after a set contact time. ScrewDriverTipCollider reports trigger contacts as events,
 * and this class reacts by updating the screw's status and its own, running the rotation and
 * timing loop, and calling back OnScrewFinished to complete the run. Grabs from a CustomGrabber
 * control when the ScrewCounterPartFinder searches, and the training difficulty decides which
 * guide lines are coloured and whether wrong or out-of-order screwing is cancelled.
 */
using CalriNia.Assembly.Attachments.Screws;
using CalriNia.Assembly.Attachments.Screws.Definitions;
using CalriNia.Assembly.Core;
using CalriNia.Assembly.Core.Definitions;
using CalriNia.Assembly.InputFeatures;
using CalriNia.Assembly.Utilities;
using JetBrains.Annotations;
using Microsoft.MixedReality.Toolkit;
using System;
using System.Diagnostics;
using System.Threading.Tasks;
using UnityEngine;

namespace CalriNia.Assembly.Tools.ScrewDriver
{
    public class ScrewDriver : ToolBase
    {
        [UsedImplicitly]
        [SerializeField]
        Screw _attachedScrew = null;

        [UsedImplicitly]
        [SerializeField]
        ScrewCounterPart _counterPart = null;

        [SerializeField, UsedImplicitly]
        ScrewCounterPart _correctCounterPart = null;

        bool _isGrabbing = false;

        /// <summary>
        /// Set when a second grab begins while _isGrabbing is already set, so the first release
        /// only clears this flag.
        /// </summary>
        bool _isGrabbingBothHands = false;

        [SerializeField]
        ScrewStatus _status = ScrewStatus.Idle;

        /// <summary>
        /// Tip collider scale read in Start. AlignScrewToDrillTip never shrinks the collider below
        /// it, and the collider is restored to it when the screw leaves.
        /// </summary>
        Vector3 _defaultTipColliderScale = default;

        [SerializeField]
        bool _doRotateOnDrilling = true;

        /// <summary>
        /// Measures the contact time of the current screwing run; it is restarted on each start and
        /// stopped on finish or cancel.
        /// </summary>
        Stopwatch _screwTimer;

        TrainingDifficulty _difficulty = TrainingDifficulty.Medium;

        internal AttachmentManager _attachmentManager;

        internal ScrewCounterPartFinder ScrewCounterPartFinder { get; private set; } = new ScrewCounterPartFinder();

        [field: SerializeField]
        internal ScrewDriverTipCollider ScrewDriverTipCollider { get; private set; }

        internal Transform ScrewDriverTip { get; private set; }

        internal BoxCollider TipCollider { get; private set; }

        internal bool IsScrewAttached => _attachedScrew != null;

        internal bool IsInUse => _isGrabbing || _isGrabbingBothHands;

        /// <summary>
        /// The Unity MonoBehaviour::Start() method  
        /// </summary>
        void Start()
        {
            SetupCustomGrabber();

            // The rotating tip is the tip collider's parent, so the collider must be a direct
            // child of the tip transform.
            ScrewDriverTipCollider = gameObject.GetComponentInChildren<ScrewDriverTipCollider>();
            TipCollider = ScrewDriverTipCollider.GetComponent<BoxCollider>();
            ScrewDriverTip = ScrewDriverTipCollider.transform.parent;
            _defaultTipColliderScale = ScrewDriverTipCollider.transform.localScale;

            ScrewCounterPartFinder.Init();
            ScrewCounterPartFinder.OnPossibleCounterPartFound += OnPossibleCounterPartFound;

            _screwTimer = new Stopwatch();
            // A new Stopwatch is not running, so elapsed time only counts from the Restart in
            // ScrewDriverTipCollider_OnStartedScrew.
            _screwTimer.Stop();

            ScrewDriverTipCollider.OnScrewCollided += ScrewDriverTipCollider_OnScrewCollided;
            ScrewDriverTipCollider.OnScrewExited += ScrewDriverTipCollider_OnScrewExited;

            ScrewDriverTipCollider.OnStartedScrew += ScrewDriverTipCollider_OnStartedScrew;
            ScrewDriverTipCollider.OnCanceledScrew += ScrewDriverTipCollider_OnCanceledScrew;
            ScrewDriverTipCollider.OnScrewed += ScrewDriverTipCollider_OnScrewed;
        }

        void SetupCustomGrabber()
        {
            _customGrabber = gameObject.EnsureComponent<CustomGrabber>();
            _customGrabber.SetCustomTuning(0.06f, 0.06f, .035f);
            _customGrabber.GrabStarted.AddListener(OnStartedGrabbing);
            _customGrabber.GrabEnded.AddListener(OnEndGrabbing);

            _customGrabber.DisableHighlightDuringGrab();
        }

        internal void SetDifficulty(TrainingDifficulty difficulty)
        {
            _difficulty = difficulty;

            // Hard stops any search and keeps the finder off. Every other difficulty lets Update
            // drive the finder again.
            if (difficulty == TrainingDifficulty.Hard)
            {
                DisableCounterPartFinder();
            }
            else
            {
                EnableCounterPartFinder();
            }
        }

        void OnPossibleCounterPartFound(object sender, ScrewCounterPart foundCounterPart)
        {
            bool isCorrectCounterPart = _correctCounterPart == foundCounterPart;

            // Hard colours nothing, and Medium reacts only to the correct counterpart. Any other
            // difficulty colours every counterpart that is found.
            if (_difficulty == TrainingDifficulty.Hard || _difficulty == TrainingDifficulty.Medium && !isCorrectCounterPart)
            {
                return;
            }

            ScrewCounterPartFinder finder = (ScrewCounterPartFinder)sender;

            // The line uses the correct colour only on Medium when the attached screw is next in
            // order; in every other case that reaches here it is white.
            Color lineColor = _difficulty == TrainingDifficulty.Medium && _attachedScrew.IsNextInOrder ?
                ColorHelper.CorrectColor
                :
                Color.white;

            finder.SetLineColor(lineColor);
        }

        void ScrewDriverTipCollider_OnScrewed(Screw screw, ScrewCounterPart counterPart)
        {
            // Ends a completed run. The screw is told which counterpart it went into and is
            // released from the driver, and the tool goes back to being simply held.
            _screwTimer.Stop();

            screw.Screwed(counterPart);
            _attachedScrew = null;

            SetStatus(ScrewStatus.GrabbedWithHand);
        }

        void ScrewDriverTipCollider_OnCanceledScrew(Screw screw, ScrewCounterPart counterPart)
        {
            OnScrewCanceled(screw, counterPart);
        }

        void OnScrewCanceled(Screw screw, ScrewCounterPart counterPart)
        {
            _screwTimer.Stop();

            UnityEngine.Debug.Log("<i>Screwing operation was canceled due to insufficient contact duration..</i>", counterPart.gameObject);
            // Screw and driver both return to AttachedToDrill, so the same screw can be tried
            // against a counterpart again.
            screw.SetStatusAsync(ScrewStatus.AttachedToDrill);
            SetStatus(ScrewStatus.AttachedToDrill);
        }

        void ScrewDriverTipCollider_OnStartedScrew(Screw screw, ScrewCounterPart counterPart)
        {
            // In training mode on Medium, three cases cancel before the timer starts: a wrong
            // counterpart, a screw that is not next, or remaining steps in the current attachment.
            if (screw.IsTrainingMode && _difficulty == TrainingDifficulty.Medium && counterPart != screw.CorrectCounterpart)
            {
                UnityEngine.Debug.LogWarning("Screwing canceled: Incorrect counterpart detected.", counterPart.gameObject);
                OnScrewCanceled(screw, counterPart);
                return;
            }

            if (screw.IsTrainingMode && _difficulty == TrainingDifficulty.Medium && (!screw.IsNextInOrder || _attachmentManager.CurrentHasRemainingSteps))
            {
                UnityEngine.Debug.LogWarning("Screwing canceled: Screw is not the next attachable.", screw.gameObject);
                OnScrewCanceled(screw, counterPart);
                return;
            }

            _screwTimer.Restart();
            _counterPart = counterPart;
            screw.SetStatusAsync(ScrewStatus.Screwing);
            SetStatus(ScrewStatus.Screwing);

            // Not awaited, so this handler returns at once while the loop carries on.
            ScrewingToScrewHoleAsync(false);
        }

        async void ScrewingToScrewHoleAsync(bool doSimulate)
        {
            // With the default 150 RPM this is 150 / 60 * 360 = 900 degrees per second at a full
            // curve value.
            float degreesPerSecond = (_rotationsPerMinute / 60) * 360.0f;
            Vector3 screwingDirection = -Vector3.forward;

            // Runs only while the screw stays attached and in Screwing, so a cancel or a detach
            // ends the loop at its next check.
            while (IsScrewAttached && _attachedScrew.ScrewStatus == ScrewStatus.Screwing)
            {
                if (_doRotateOnDrilling)
                {
                    // Progress is elapsed milliseconds divided by _timeToScrewNeeded and clamped
                    // to 0..1. With 1200 ms and the default linear curve, at 600 ms the tip turns
                    // at 0.5 * 900 = 450 degrees per second, scaled by the frame's deltaTime.
                    float progressPercentage = Mathf.Clamp01((float)_screwTimer.ElapsedMilliseconds / _timeToScrewNeeded);
                    float value = _screwingAnimationCurve.Evaluate(progressPercentage) * degreesPerSecond * Time.deltaTime;
                    ScrewDriverTip.Rotate(value * screwingDirection, UnityEngine.Space.Self);
                }

                // Once the required time has passed, a real run completes through the tip
                // collider, which clears its own screw and raises OnScrewed back into this class.
                // A simulated run only stops.
                if (_screwTimer.ElapsedMilliseconds > _timeToScrewNeeded)
                {
                    if (doSimulate)
                    {
                        break;
                    }
                    ScrewDriverTipCollider.OnScrewFinished(_attachedScrew, _counterPart);
                    break;
                }
                // Yields so the loop resumes later instead of blocking the frame.
                await Task.Yield();
            }
        }

        void OnStartedGrabbing(CustomHand hand)
        {
            if (IsScrewAttached)
            {
                _attachedScrew.AttachToScrewDriver(this);
                _attachedScrew.OnScrewDriverBeingGrabbedStart();
            }

            if (_isGrabbing)
            {//Gets called when grabbing with both hands
                _isGrabbingBothHands = true;
            }

            _isGrabbing = true;
            SetStatus(ScrewStatus.GrabbedWithHand);
            CheckAndActivateLooking();
        }

        void OnEndGrabbing(CustomHand hand)
        {
            if (IsScrewAttached)
            {
                _attachedScrew.OnScrewDriverBeingGrabbedEnd(hand);
            }

            // Trace: grab, grab, release keeps _isGrabbing set and clears the two-hand flag. A
            // further release then sets Idle and stops the finder.
            if (!_isGrabbingBothHands)
            {//Finish the grabbing if not still holding with both hands
                _isGrabbing = false;
                ScrewCounterPartFinder.StopLookingAsync();
                SetStatus(ScrewStatus.Idle);
            }

            _isGrabbingBothHands = false;
        }

        void CheckAndActivateLooking()
        {
            // The finder starts only when the tool is grabbed and the attached screw is in
            // AttachedToDrill. For that reason this check is called from both the grab path and
            // the attach path.
            if (_isGrabbing && IsScrewAttached && _attachedScrew.ScrewStatus == ScrewStatus.AttachedToDrill)
            {
                ScrewCounterPartFinder.StartLooking(_attachedScrew, _radiusForAuxiliaryLine);
            }
        }

        void SetStatus(ScrewStatus newStatus)
        {
            // Repeated statuses are dropped, so OnScrewDriverStatusChanged fires only on a real
            // change.
            if (newStatus == _status)
            {
                return;
            }

            _status = newStatus;
            OnScrewDriverStatusChanged?.Invoke(this, _status);
        }

        void ScrewDriverTipCollider_OnScrewCollided(Screw attachedScrew)
        {
            // Only one screw is held at a time; a second colliding screw is logged and ignored.
            if (IsScrewAttached)
            {
                UnityEngine.Debug.LogWarning("There is already a Screw on this ScrewDriver!:\n\"" + _attachedScrew.gameObject.name + "\"", gameObject);
                return;
            }

            _attachedScrew = attachedScrew;
            _attachedScrew.AttachToScrewDriver(this);
            _attachedScrew.UnparentFromStorageObject();
            AlignScrewToDrillTip(_attachedScrew);

            CheckAndActivateLooking();

            // A screw picked up by an ungrabbed driver becomes IdleOnDrill. If the driver is held,
            // the screw becomes AttachedToDrill, which LateUpdate keeps aligned.
            ScrewStatus newStatus = IsInUse ? ScrewStatus.AttachedToDrill : ScrewStatus.IdleOnDrill;
            SetStatus(newStatus);
            _attachedScrew.SetStatusAsync(newStatus);

            OnScrewAttached?.Invoke();
        }

        void ScrewDriverTipCollider_OnScrewExited(Screw removedScrew)
        {
            // A screw that was ignored while another one is attached does not detach anything.
            if (IsScrewAttached && removedScrew != _attachedScrew)
            {
                return;
            }

            Transform tipColliderTransform = ScrewDriverTipCollider.transform;
            // Undoes any enlargement of the tip collider made by AlignScrewToDrillTip.
            tipColliderTransform.localScale = _defaultTipColliderScale;
            tipColliderTransform.localPosition = !float.IsNaN(_defaultTipOffset) && _defaultTipOffset.FuzzyEqualsZero(float.Epsilon) ? tipColliderTransform.localPosition.SetZ(_defaultTipOffset) : Vector3.zero;

            //Let the local screw go out of Use
            if (removedScrew.ScrewStatus != ScrewStatus.Screwed)
            {//Still in screwing status. Just let go without screwing.
                removedScrew.SetStatusAsync(removedScrew.IsGrabbed ? ScrewStatus.GrabbedWithHand : ScrewStatus.Idle);
            }
            _attachedScrew = null;

            ScrewCounterPartFinder.StopLookingAsync();
            OnScrewRemoved?.Invoke();
        }

        void AlignScrewToDrillTip(Screw attachedScrew, bool autoRescale = true)
        {
            if (autoRescale && attachedScrew.TryGetComponent(out MeshFilter meshFilter))
            {
                // Uses the mesh's local bounds size. If its magnitude does not exceed the
                // magnitude of the default collider scale, the default stays; otherwise the
                // collider takes the screw's size.
                Bounds bounds = meshFilter.sharedMesh.bounds;
                Bounds scaledBounds = new Bounds(attachedScrew.transform.TransformPoint(bounds.center), bounds.size);
                Vector3 attachedScrewSize = scaledBounds.size;

                ScrewDriverTipCollider.transform.localScale = attachedScrewSize.magnitude <= _defaultTipColliderScale.magnitude ? _defaultTipColliderScale : attachedScrewSize;
            }


            // The screw is placed at the tip position, with the tip rotation followed by
            // _rotationOffsetForScrews.
            attachedScrew.transform.SetPositionAndRotation(ScrewDriverTip.position, ScrewDriverTip.rotation * Quaternion.Euler(_rotationOffsetForScrews));
        }

        /// <summary>
        /// Sets the correct counterpart that is required for successfull screwing (Optional)
        /// </summary>
        /// <param name="counterPart"></param>
        public void SetCorrectCounterPart(ScrewCounterPart counterPart)
        {
            _correctCounterPart = counterPart;
        }

        void LateUpdate()
        {
            if (!IsScrewAttached)
            {
                return;
            }

            var screwStatus = _attachedScrew.ScrewStatus;

            // Runs after the frame's movement, so the screw follows the tip while held on it or
            // being screwed. IdleOnDrill and other states are left alone.
            if (screwStatus == ScrewStatus.AttachedToDrill || screwStatus == ScrewStatus.Screwing)
            {
                AlignScrewToDrillTip(_attachedScrew);
            }
        }

        internal void EnableCounterPartFinder()
        {
            _isPartFinderActive = true;
        }

        internal void DisableCounterPartFinder()
        {
            ScrewCounterPartFinder.StopLookingAsync();
            // Update checks this flag, so the finder stays off until EnableCounterPartFinder is
            // called or SetDifficulty is called with a level other than Hard.
            _isPartFinderActive = false;
        }

        bool _isPartFinderActive = true;

        void Update()
        {
            // The finder advances only while a screw sits on the driver and is not itself held by
            // a hand.
            if (!IsScrewAttached || _attachedScrew.IsGrabbed)
            {
                return;
            }

            if (_isPartFinderActive)
            {
                ScrewCounterPartFinder.Update();
            }
        }

        public override void Reset()
        {
            // Also turns the finder off, so SetDifficulty or EnableCounterPartFinder must run
            // again before guide lines return.
            DisableCounterPartFinder();
            base.Reset();
            _attachedScrew = null;
            _counterPart = null;
            _correctCounterPart = null;
        }

        #region Parameters
        [Header("ScrewDriver")]
        [SerializeField]
        float _defaultTipOffset = float.NaN;

        [SerializeField]
        Vector3 _rotationOffsetForScrews = new Vector3(0, 0, 0);

        [Tooltip("The total time needed for the screwing animation (in Milliseconds)")]
        [SerializeField]
        int _timeToScrewNeeded = 1200;

        [SerializeField]
        [Tooltip("Define the desired RPM value of the ScrewDriver.")]
        float _rotationsPerMinute = 150;

        [SerializeField]
        [Tooltip("The curve affecting the acceleration and deceleration of the screwing process.")]
        AnimationCurve _screwingAnimationCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1));

        [Tooltip("The radius in which possible counterparts are indicated by the auxiliary lines.")]
        [SerializeField]
        float _radiusForAuxiliaryLine = 2f;

        #endregion

        #region Events

        public event Action<ScrewDriver, ScrewStatus> OnScrewDriverStatusChanged;
        public event Action OnScrewAttached;
        public event Action OnScrewRemoved;

        #endregion
    }
}

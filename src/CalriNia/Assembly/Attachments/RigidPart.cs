/*
 * Drives a grabbable rigid part that snaps onto a counterpart object. Init wires in the grabber,
 * the counterpart, sounds and a collision detector. The detector's attach and detach callbacks set
 * Status, raise StatusChanged and start an alignment animation when the part is assembled. Grab
 * start and end enable the helper colliders, play sounds, highlight the counterpart and manage
 * guide lines from a LineDrawer, which Update redraws while the part is held. In training mode,
 * the difficulty and whether the part is next in order decide the colour, whether lines are shown,
 * and whether collisions may attach it at all. ResetState returns the part to its original pose
 * and, for pre-assembled parts, first removes it from its proxy.
 */
using System;
using System.Threading.Tasks;
using Cysharp.Threading.Tasks;
using CalriNia.Assembly.Core;
using CalriNia.Assembly.Core.Definitions;
using CalriNia.Assembly.InputFeatures;
using CalriNia.Assembly.Utilities;
using CalriNia.ARES.Systems.ObjectInteraction.Visualization;
using Microsoft.MixedReality.Toolkit.Utilities;
using UnityEngine;
using Task = System.Threading.Tasks.Task;

namespace CalriNia.Assembly.Attachments
{
    public class RigidPart : Attachable
    {
        private ObjectVisualizer _objectVisualizer;
        private CollisionDetector _collisionDetector;
        private GameObject _prefabCollider;
        private LineDrawer _lineDrawer;


        private AudioSource _audioSource;
        private AudioClip _onGrabSound;
        private AudioClip _onReleaseSound;

        /// <summary>
        /// The field-targeted attribute serializes the auto-property's backing field, so Status can
        /// be serialized by Unity while staying privately settable.
        /// </summary>
        [field: SerializeField] public RigidPartStatus Status { get; private set; }

        /// <summary>
        /// The part itself is passed as both sender and argument. Handlers read the new value from
        /// Status.
        /// </summary>
        public event EventHandler<RigidPart> StatusChanged;

        public override AttachedPartType AttachableType => AttachedPartType.RigidPart;
        
        [Obsolete("Use \"OriginalCounterPart\" instead")]
        private GameObject _counterPartObject;

        protected override void Awake()
        {
            base.Awake();

            // Order changes reach HandleOrderChange through this subscription. That handler
            // returns early unless the part is currently grabbed.
            SelectedAsNextInOrder += HandleOrderChange;
        }

        /// <summary>
        /// Raised by the collision detector when the part fits its target. Both hands are released
        /// first, and the grabber stays enabled only if the part is not locked after attachment.
        /// Setting Status to Assembled last starts the alignment animation.
        /// </summary>
        private void CollisionDetector_OnAttachedPart(object sender, AttachType type)
        {
            Grabber.ForceEndManipulation(Handedness.Both);
            Grabber.SetManipulationEnabledState(!IsLockedAfterAttachment);
            UnHighlightCounterPart();

            OnAttached(this, this);
            OnStatusChanged(RigidPartStatus.Assembled);
        }

        private void CollisionDetector_OnDetachedPart(object sender, AttachType type)
        {
            if (!IsTrainingMode && ToolTipHandler != null) // Freemode -> Both Tooltips present
            {
                ToolTipHandler.SetToolTip(CorrectIndex); // Removing Lock-Hint.
            }

            // While held, the part stays Grabbed and the target is highlighted again in Easy and
            // Medium. Otherwise it falls back to NotAssembled. OnDetached is raised only if the
            // part counted as attached.
            if (IsGrabbed) // GetInfo: Gets also called, when its being released...
            {
                OnStatusChanged(RigidPartStatus.Grabbed);

                switch (_difficulty)
                {
                    case TrainingDifficulty.Easy:
                    case TrainingDifficulty.Medium:
                        HighlightCounterPart();
                        break;
                }
            }
            else
            {
                OnStatusChanged(RigidPartStatus.NotAssembled);
            }

            if (_isAttached)
            {
                OnDetached(this, this);
            }
        }

        /// <summary>
        /// Listeners see the new status before the alignment animation is started by
        /// HandleNewStatusAsync.
        /// </summary>
        private void OnStatusChanged(RigidPartStatus newStatus)
        {
            Status = newStatus;
            StatusChanged?.Invoke(this, this);

            HandleNewStatusAsync();
        }

        /// <summary>
        /// This is fire-and-forget async void, so the caller does not wait for the animation. It
        /// only moves the part when it is Assembled and not yet aligned, using the cancellation
        /// token from _animationForceEndCTS.
        /// </summary>
        private async void HandleNewStatusAsync()
        {
            if (Status == RigidPartStatus.Assembled && !IsAlignedWithTargetPosition)
            {
                await AlignToTargetPositionAsync(transform, OriginalCounterPart.transform,
                    _animationForceEndCTS.Token);
            }
        }

        /// <summary>
        /// Grabber and the counterpart must already be set, because SetAttachmentMode reads
        /// Grabber.transform and OriginalCounterPart.transform. _prefabCollider and the line drawer
        /// are assigned before that call for the same reason.
        /// </summary>
        public void Init(GameObject colliderPrefab, ObjectVisualizer objectVisualizer,
            AudioSource audioSource, AudioClip onGrabSound, AudioClip onReleaseSound)
        {
            base.Initialize();
            
            _prefabCollider = colliderPrefab;
            _lineDrawer = new LineDrawer();
            _objectVisualizer = objectVisualizer;
            _audioSource = audioSource;
            _onGrabSound = onGrabSound;
            _onReleaseSound = onReleaseSound;

            UnHighlightCounterPart();

            SetAttachmentMode(AttachmentMode.Realistic);
            CenterPoint = CreateCenterPoint(gameObject);
        }

        /// <summary>
        /// The counterpart object gets a RigidCounterPart carrying the same group ID, and its
        /// MeshRenderer, if any, is disabled so it is not drawn. Grabber is assigned before
        /// delegating to the other Init, which depends on it.
        /// </summary>
        public void Init(CustomGrabber attachableGrabbable, Transform counterpartTransform, GameObject prefabCollider,
            ObjectVisualizer objectVisualizer, AudioSource audioSource, AudioClip onGrabSound, AudioClip onReleaseSound)
        {
            // Creating and Enabling CounterPart
            OriginalInstance = counterpartTransform.gameObject;
            RigidCounterPart counterPart = OriginalInstance.AddComponent<RigidCounterPart>();
            counterPart.GroupID = GroupID;
            counterPart.GroupIDWasGenerated = GroupIDWasGenerated;

            if(counterPart.TryGetComponent<MeshRenderer>(out MeshRenderer meshRenderer))
            {
                meshRenderer.enabled = false;
            }

            Grabber = attachableGrabbable;
            Init(prefabCollider, objectVisualizer, audioSource, onGrabSound, onReleaseSound);
        }
        
        /// <summary>
        /// In free mode, a locked part is released and its grabber disabled after the toast. The
        /// wait is 0.75 × 1.02 = 0.765 s, just past the toast's lifetime. In training mode, the
        /// toast is only shown.
        /// </summary>
        protected override async void CustomGrabber_OnTryingToManipulateStart(CustomHand customHand)
        {
            base.CustomGrabber_OnTryingToManipulateStart(customHand);

            if (_isTrainingMode && _isAttachedCorrectly && _difficulty == TrainingDifficulty.Easy)
            {
                AppManager.Instance.ShowToastAsync("Correctly attached Parts are always locked in Easy Mode!", Color.white, 3f);
            }
            else if (IsLockedAfterAttachment || AppManager.CurrentAssemblyData.AttachmentManager.IsLockedGlobal)
            {
                float toastSecondsDuration = .75f;

                AppManager.Instance.ShowToastAsync($"Objects are Locked!", Color.white, toastSecondsDuration);
                if (!_isTrainingMode)
                {
                    await Task.Delay(TimeSpan.FromSeconds(toastSecondsDuration * 1.02f));

                    Grabber.ForceEndManipulation(Handedness.Both);
                    Grabber.enabled = false;
                }
            }
        }
        
        
        /// <summary>
        /// Unity fits a newly added BoxCollider to the object's mesh bounds, so its center gives
        /// the local centre of the part. The pivot is placed there, and the temporary collider is
        /// destroyed.
        /// </summary>
        private GameObject CreateCenterPoint(GameObject go)
        {
            GameObject pivot = new GameObject("CenterPoint");

            BoxCollider boxCollider = go.AddComponent<BoxCollider>();
            pivot.transform.parent = go.transform; // parent to object
            pivot.transform.localPosition = boxCollider.center;
            Destroy(boxCollider); // no need for the box collider now
            return pivot;
        }


        /// <summary>
        /// These listeners are removed again in OnTrainingModeEnded, so the two calls must be
        /// paired.
        /// </summary>
        internal override void OnTrainingModeStarted(TrainingDifficulty difficulty)
        {
            base.OnTrainingModeStarted(difficulty);

            Grabber.GrabStarted.AddListener(OnStartedGrabbingInTrainingMode);
            Grabber.GrabEnded.AddListener(OnStoppedGrabbingInTrainingMode);
        }

        internal override void OnTrainingModeEnded()
        {
            base.OnTrainingModeEnded();

            Grabber.GrabStarted.RemoveListener(OnStartedGrabbingInTrainingMode);
            Grabber.GrabEnded.RemoveListener(OnStoppedGrabbingInTrainingMode);
        }

        private void OnStartedGrabbingInTrainingMode(CustomHand hand)
        {
            OnStartedGrabbingInTrainingMode();
        }

        /// <summary>
        /// This runs only when exactly one hand holds the part. A second hand, or a call from
        /// SetIsNextInOrder while two hands hold it, leaves the colour and the collision state
        /// unchanged.
        /// </summary>
        private void OnStartedGrabbingInTrainingMode()
        {
            
            if (Grabber.HandsPressedArray.Count != 1)
            {
                return;
            }

            switch (_difficulty)
            {
                case TrainingDifficulty.Easy:
                case TrainingDifficulty.Medium:
                    SetColor(IsNextInOrder ? ColorHelper.CorrectColor : ColorHelper.WrongColor);
                    break;
            }
            
            // In Easy mode, a part that is not next in order cannot attach, because its collision
            // listener is switched off while it is held.
            if (!_isNextInOrder)
            {
                switch (_difficulty)
                {
                    case TrainingDifficulty.Easy:
                        _collisionDetector.DisableCollisionsListener();
                        break;
                }
            }
        }

        /// <summary>
        /// Collisions are re-enabled only after the last hand lets go, undoing the Easy-mode block
        /// from the grab start.
        /// </summary>
        private void OnStoppedGrabbingInTrainingMode(CustomHand hand)
        {
            if (Grabber.HandsPressedArray.Count > 0)
            {
                return;
            }

            _collisionDetector.EnableCollisionsListener();
        }

        internal override void SetIsNextInOrder(bool isCorrect)
        {
            base.SetIsNextInOrder(isCorrect);

            // This only acts when the part becomes the correct next part while it is being held.
            // It then recolours the part for Easy and Medium.
            if (!isCorrect || !IsGrabbed)
            {
                return;
            }

            switch (_difficulty)
            {
                case TrainingDifficulty.Easy:
                case TrainingDifficulty.Medium:
                    OnStartedGrabbingInTrainingMode();
                    break;
            }
        }


        /// <summary>
        /// Any previous detector is cleaned up before it is replaced. An unknown mode falls back to
        /// the simple detector. The new detector starts with the current attached state, and both
        /// callbacks are registered again on it.
        /// </summary>
        public override void SetAttachmentMode(AttachmentMode newMode)
        {
            base.SetAttachmentMode(newMode);
            // Start CollisionDetector
            if (_collisionDetector != null)
            {
                _collisionDetector.Cleanup();
            }

            _collisionDetector = _attachmentMode switch
            {
                AttachmentMode.Simple => new SimpleCollisionDetector(),
                AttachmentMode.Realistic => new RealCollisionDetector(),
                _ => new SimpleCollisionDetector(),
            };

            _collisionDetector.Init(Grabber.transform, OriginalCounterPart.transform, _isAttached, _prefabCollider);
            _collisionDetector.AddListenerOnAttachment(CollisionDetector_OnAttachedPart);
            _collisionDetector.AddListenerOnDetachment(CollisionDetector_OnDetachedPart);
        }


        /// <summary>
        /// A running alignment animation is stopped before the base reset. Attached state is read
        /// after the base reset has completed.
        /// </summary>
        protected override async Task ResetState(bool isGlobalReset = false)
        {
            if (IsAnimating)
            {
                StopAlignmentAnimation();
            }

            await base.ResetState(isGlobalReset);

            bool attachedState = _isAttached;

            // A pre-assembled part is first removed from its proxy. The code then waits until the
            // proxy no longer manages it, and until Unity reports the disposed ProximityTarget as
            // destroyed, before moving it.
            if (OriginalCounterPart.IsPreAssembled && TryGetComponent<ProximityTarget>(out ProximityTarget proximityTarget))
            {
                PreassembledPartsProxy preAssembledProxy = Proxy as PreassembledPartsProxy;

                if (preAssembledProxy != null)
                {
                    preAssembledProxy.RemoveAttachable(this, this);
                    
                    // Wait until this proxy has been managed.
                    await UniTask.WaitUntil(() => !PreassembledPartsProxy.IsManagedByProxy(this, out AttachableProxy _));
                    
                    proximityTarget.Dispose();

                    
                    // Wait until proximity-target handler has actually finish
                    await UniTask.WaitUntil(() => proximityTarget == null);
                    await Task.Yield();
                }
            }

            // A part that was attached gets its collision listener back on and its detector reset,
            // so it can attach again.
            if (attachedState)
            {
                Debug.Log($"Resetting State of <b>'#{Index}'</b> <i>\"{name}\"</i> (ordered Index: <b>'{CorrectIndex}'</b>)", gameObject);
                
                _collisionDetector.EnableCollisionsListener();
                _collisionDetector.ResetState();
            }

            // After one more yield, the part gets its original world pose and parent. Passing true
            // keeps that world pose while reparenting.
            if (gameObject != null)
            {
                await Task.Yield();
                transform.SetPositionAndRotation(OriginalTransform.position, OriginalTransform.rotation);
                transform.SetParent(OriginalParentTransform, true);

                ResetColor();
                
                if (transform.position != OriginalTransform.position)
                {
                    Debug.LogWarning($"Reset Position does not match Original position!", gameObject);
                }
            }
        }
        
        /// <summary>
        /// Attachment is triggered through the detector only when the part is not already attached.
        /// The method returns true in either case.
        /// </summary>
        internal override bool AttachAutomatically()
        {
            if(!_isAttached)
            {
                _collisionDetector.AutomaticCollision(); 
            }
            return true;
        }

        /// <summary>
        /// Returns whether the part was attached when called. The detector's detach path then runs
        /// the usual detach callback.
        /// </summary>
        internal override bool ForceDetach()
        {
            bool couldDetach = _isAttached;
            if (_isAttached)
            {
                Debug.LogWarning($"Force-Detaching <b>'{Index}'</b> <i>\"{base.gameObject.name}\"</i>", base.gameObject);

                if (IsAnimating)
                {
                    StopAlignmentAnimation();
                }
                _collisionDetector.AutomaticDetachment();
            }
            return couldDetach;
        }

        /// <summary>
        /// A second hand grabbing an already held part changes nothing here. An attached
        /// pre-assembled part is detached first, so it can be pulled off.
        /// </summary>
        protected override void CustomGrabber_OnGrabbingStart(CustomHand customHand)
        {
            if (IsGrabbed) return;

            if (_isAttached && IsPreAssembled)
            {
                ForceDetach();
            }
            
            base.CustomGrabber_OnGrabbingStart(customHand);
            PlayOnGrabSound();
            SetCollidersActive(true);

            // Free mode creates one guide line per local collider, in white. Training mode hands
            // off to HandleOrderChange, which chooses the colours.
            if (!_isTrainingMode)
            {
                HighlightCounterPart();
                SetColor(ColorHelper.IxvivanColor);
                
                _lineDrawer.InitLines(_collisionDetector.LocalColliders.Count); 
                _lineDrawer.OverWriteColors(Color.white);
            }
            else
            {
                HandleOrderChange(this, IsNextInOrder);
            }
        }

        /// <summary>
        /// In Easy mode, lines are created if none exist and recoloured otherwise: green-style
        /// CorrectColor for the next part, WrongColor for any other. Other difficulties hide the
        /// lines. Easy also toggles the collision listener, so only the next part can attach.
        /// </summary>
        private void HandleOrderChange(object sender, bool isNextInOrder)
        {
            if (!IsGrabbed) return;

            switch (_difficulty)
            {
                case TrainingDifficulty.Easy:
                case TrainingDifficulty.Medium:
                    HighlightCounterPart();
                    break;
            }

            switch (_difficulty)
            {
                case TrainingDifficulty.Easy:
                    var color = isNextInOrder ? ColorHelper.CorrectColor : ColorHelper.WrongColor;

                    if (!_lineDrawer.IsInitialized)
                    {
                        _lineDrawer.InitLines(_collisionDetector.LocalColliders.Count, color);
                    }
                    else
                    {
                        _lineDrawer.OverWriteColors(color);
                    }
                    break;
                default:
                    _lineDrawer.HideLines();
                    break;
            }
            switch (_difficulty)
            {
                case TrainingDifficulty.Easy:
                {
                    if (!isNextInOrder)
                    {
                        _collisionDetector.DisableCollisionsListener(); // clear active colliders....
                    }
                    else
                    {
                        _collisionDetector.EnableCollisionsListener();
                    }

                    break;
                }
            }
        }

        /// <summary>
        /// Only the release of the last hand is handled. Because the alignment is awaited, sounds,
        /// colliders, highlight and line cleanup happen after the animation ends. Pre-assembled
        /// parts skip alignment.
        /// </summary>
        protected override async void CustomGrabber_OnGrabbingEnd(CustomHand customHand)
        {
            if(Grabber.HandsPressedArray.Count > 0)
            {
                return;
            }
            
            if (Status == RigidPartStatus.Assembled)
            {
                if (!IsAlignedWithTargetPosition && !IsPreAssembled)
                {
                    await AlignToTargetPositionAsync(transform, OriginalCounterPart.transform,
                        _animationForceEndCTS.Token);
                }
            }
            else
            {
                OnStatusChanged(RigidPartStatus.NotAssembled);
            }


            base.CustomGrabber_OnGrabbingEnd(customHand);
            PlayOnReleaseSound();
            SetCollidersActive(false);
            UnHighlightCounterPart();
            _lineDrawer.Cleanup();
        }

        /// <summary>
        /// On grab, local colliders become enabled triggers and target colliders are enabled. On
        /// release, all of them are disabled.
        /// </summary>
        private void SetCollidersActive(bool newState)
        {
            foreach (Transform localCollider in _collisionDetector.LocalColliders)
            {
                if (localCollider.TryGetComponent<BoxCollider>(out BoxCollider box))
                {
                    box.enabled = newState;
                    box.isTrigger = newState;
                }
            }

            foreach (Transform targetCollider in _collisionDetector.TargetColliders)
            {
                if (targetCollider.TryGetComponent<BoxCollider>(out BoxCollider box))
                {
                    box.enabled = newState;
                }
            }
        }

        /// <summary>
        /// Lines pair local collider i with target collider i. They are drawn in free mode and in
        /// Easy training only.
        /// </summary>
        private void Update()
        {
            if (IsGrabbed)
            {
                if (!_isTrainingMode || (IsTrainingMode && _difficulty == TrainingDifficulty.Easy))
                {
                    _lineDrawer.DrawLinesBetweenColliders(_collisionDetector.LocalColliders, _collisionDetector.TargetColliders);
                }
            }
            
            // Syncing transform on disassembled runner-up, when attached CounterPart is grabbed.
            if (IsPreAssembled && _isAttached
                               && OriginalCounterPart.transform.parent.TryGetComponent<AttachableCounterPartBase>(
                                   out AttachableCounterPartBase foreignCounterPart)
                               && foreignCounterPart.OriginalClonedPart != null
                               && foreignCounterPart.OriginalClonedPart.IsGrabbed)
            {
                Transform foreignCounterPartTransform = OriginalCounterPart.transform;
                transform.SetPositionAndRotation(foreignCounterPartTransform.position,
                    foreignCounterPartTransform.rotation);
            }
        }

        private void PlayOnGrabSound()
        {
            if (_audioSource != null && _onGrabSound != null)
            {
                _audioSource.PlayOneShot(_onGrabSound);
            }
        }

        private void PlayOnReleaseSound()
        {
            if (_audioSource != null && _onReleaseSound != null)
            {
                _audioSource.PlayOneShot(_onReleaseSound);
            }
        }

        /// <summary>
        /// Only the grabber is toggled. The collision detector keeps listening.
        /// </summary>
        public void DisableAttachment() => Grabber.enabled = false;

        public void EnableAttachment() => Grabber.enabled = true;
    }
}

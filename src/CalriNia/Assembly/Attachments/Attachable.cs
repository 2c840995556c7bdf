/*
 * Models a part that is grabbed by hand and aligned onto a counterpart, keeping its attach, lock,
 * training and assembly-order state and raising events whenever these change. Awake records the
 * starting pose and creates the force-end cancellation source. Initialize must then run, before
 * any color method is called or any grab happens: it hooks up the grabber and captures the
 * material colors that the color methods rely on. AlignToTargetPositionAsync,
 * StopAlignmentAnimation, TrySpeedUpCurrentAlignmentAnimation and ResetState share the tween
 * fields, the cancellation source and the animation time scale. Step data arrives separately
 * through AddModularStepDataToAttachableAsync and feeds IsDone.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Cysharp.Threading.Tasks;
using CalriNia.Assembly.Core;
using DG.Tweening;
using CalriNia.Assembly.Core.Definitions;
using CalriNia.Assembly.InputFeatures;
using CalriNia.Assembly.ModularSystem.Core;
using CalriNia.Assembly.Storage;
using CalriNia.Assembly.ToolTips;
using CalriNia.Assembly.TimeMarkers;
using CalriNia.Assembly.Utilities;
using CalriNia.VeldeLin.Utilities.ComponentUtils;
using Microsoft.MixedReality.Toolkit.Utilities;
using UnityEngine;

namespace CalriNia.Assembly.Attachments
{
    public class Attachable : IdentifiableBehaviour, ITimeMarkableStep
    {
        /// <summary>
        /// The orginal instance this Attachable instance was created from.
        ///
        /// Points to <i>null</i> if this instance is the original.
        /// </summary>
        [field: SerializeField]
        public GameObject OriginalInstance { get; protected set; }

        public AttachableCounterPartBase OriginalCounterPart
        {
            // Looks up the component on OriginalInstance on every access, so it is null whenever
            // this instance is the original (OriginalInstance is null) or that object has no
            // counterpart component.
            get => OriginalInstance != null ? OriginalInstance.GetComponent<AttachableCounterPartBase>() : null; 
        }

        /// <summary>
        /// True only when the counterpart found on OriginalInstance reports that same object as its
        /// own OriginalInstance.
        /// </summary>
        public bool HasOriginalCounterPart => OriginalCounterPart != null && OriginalCounterPart.OriginalInstance == OriginalInstance;

        public bool HasTargetCounterPart => TargetCounterPart != null;


        /// <summary>
        /// False when there is no target counterpart; otherwise both rotation and position must
        /// match within _animationOffsetThreshold (0.0001 by default). It compares this object's
        /// own transform, not any transform passed to the alignment method.
        /// </summary>
        public bool IsAlignedWithTargetPosition => HasTargetCounterPart &&
                                                   transform.rotation.IsApproximately(TargetCounterPart.transform.rotation,
                                                       _animationOffsetThreshold) &&
                                                   transform.position.IsApproximately(TargetCounterPart.transform.position,
                                                       _animationOffsetThreshold);

        /// <summary>
        /// Subclasses may override this; here it always resolves to OriginalCounterPart or null.
        /// </summary>
        public virtual AttachableCounterPartBase TargetCounterPart => OriginalCounterPart != null ? OriginalCounterPart : null;

        /// <summary>
        /// Needs all three: a target counterpart, that counterpart flagged pre-assembled, and this
        /// part currently attached.
        /// </summary>
        public bool IsPreAssembled => HasTargetCounterPart && TargetCounterPart.IsPreAssembled && _isAttached;

        /// <summary>
        /// The index of this Attachable along the correct order of assembly.
        /// </summary>
        internal int Index
        {
            get => _index;
            // The event is dispatched before the field is written, but OnIndexChanged yields
            // first, so handlers already read the new value from Index.
            set
            {
                OnIndexChanged(value);
                _index = value;
            }
        }

        protected bool _isAttached;

        protected bool _isTrainingMode;

        protected bool _isNextInOrder;

        protected bool _isAttachedCorrectly;

        [SerializeField] protected int _index = -1;

        [field: SerializeField] public bool IsLockedAfterAttachment { get; protected set; }

        [SerializeField] protected AttachmentMode _attachmentMode;

        protected TrainingDifficulty _difficulty;

        [SerializeField, Header("Training Mode Properties")]
        internal int CorrectIndex = -1;

        /// <summary>
        /// One entry per material, in material order, filled by Initialize; ResetColor and SetColor
        /// index it in parallel with MeshRenderer.materials.
        /// </summary>
        private List<Color> _originalColors = new List<Color>();

        private MeshCollider _meshCollider;

        public event EventHandler<Attachable> Attached;

        public event EventHandler<Attachable> Detached;

        public event EventHandler<Attachable> Reset;

        public event EventHandler<int> IndexChanged;

        public event EventHandler<bool> SelectedAsNextInOrder;

        public event EventHandler<bool> LockStateChanged;

        internal TrainingDifficulty Difficulty => _difficulty;

        public virtual bool IsAttached => _isAttached;

        /// <summary>
        /// The anchor at which the object can be attached to a specified Target Position & -Rotation.
        /// </summary>
        public virtual GameObject CenterPoint { get; internal set; }

        public Vector3 BoundsExtents { get; protected set; }

        [field: SerializeField] 
        public CustomGrabber Grabber { get; protected set; }

        public AttachableProxy Proxy { get; internal set; }

        public bool IsTrainingMode => _isTrainingMode;

        public virtual bool IsAttachedCorrectly => _isAttachedCorrectly;

        /// <summary>
        /// The setter raises SelectedAsNextInOrder on every assignment, even when the value does
        /// not change.
        /// </summary>
        public virtual bool IsNextInOrder
        {
            get => _isNextInOrder;
            set
            {
                _isNextInOrder = value;
                OnSelectedAsNextInOrder(this, value);
            }
        }

        protected void OnSelectedAsNextInOrder(object sender, bool newState)
        {
            SelectedAsNextInOrder?.Invoke(this, newState);
        }

        public UnityEngine.Transform OriginalParentTransform;

        public UnityEngine.Transform OriginalTransform;

        /// <summary>
        /// Works on the passed attachable rather than on this. It sets the flag before raising
        /// Attached so handlers see it as attached, then yields once before moving the part into a
        /// proxy. A part typed Virtual that is not a VirtualAttachable, or is a dummy, goes to no
        /// proxy.
        /// </summary>
        protected virtual async void OnAttached(object sender, Attachable attachable)
        {
            attachable._isAttached = true;
            Attached?.Invoke(sender, attachable);
            await Task.Yield(); // Gives Attached event handlers time to invoke

            if (attachable.AttachableType == AttachedPartType.Virtual)
            {
                var virtualAttachable = attachable as VirtualAttachable;

                if (virtualAttachable != null && !virtualAttachable.IsDummyObject)
                    AttachableProxy.AddToProxyInstance(ref attachable);
            }

            else if (attachable.HasTargetCounterPart && attachable.TargetCounterPart.IsPreAssembled)
            {
                attachable.Grabber.ForceEndManipulation(Handedness.Both);
                // Not awaited. The preassembled root comes from this instance's TargetCounterPart.
                PreassembledPartsProxy.AddToPreassembledProxyInstanceAsync(attachable, TargetCounterPart.PreassembledRoot);
            }
        }

        /// <summary>
        /// Both flags are cleared before Detached is raised, so handlers always see a detached,
        /// not-correct state.
        /// </summary>
        protected virtual void OnDetached(object sender, Attachable attachable)
        {
            attachable._isAttached = false;
            attachable._isAttachedCorrectly = false;

            Detached?.Invoke(sender, attachable);
        }

        [field: SerializeField]
        public virtual ToolTipHandler ToolTipHandler { get; internal set; }

        public StepContainer InternalStepContainer { get; private set; }
        public bool HasSteps => InternalStepContainer != null;
        /// <summary>
        /// True when step data has been supplied for more steps than have been built, for example 5
        /// data entries but 3 steps.
        /// </summary>
        public bool HasUngeneratedSteps => HasSteps && !(InternalStepContainer.StepDataList.Count == InternalStepContainer.StepList.Count);
        public bool HasUnconfirmedSteps => HasSteps && InternalStepContainer.HasUnconfirmedSteps;
        public bool HasConfirmedSteps => HasSteps && InternalStepContainer.HasConfirmedSteps;

        /// <summary>
        /// A part without a step container counts as done as soon as it is attached.
        /// </summary>
        public bool IsDone => IsAttached && !HasUnconfirmedSteps;

        [field: SerializeField]
        public bool IsGrabbed { get; protected set; } = false;

        public MeshRenderer MeshRenderer { get; protected set; }

        public bool IsAnimating { get; private set; } = false;

        /// <summary>
        /// False before the first reset, while _resetTask is still null.
        /// </summary>
        public bool IsResetting => _resetTask is { IsCompleted: false };

        public virtual AttachedPartType AttachableType { get; protected set; } =
            AttachedPartType.Unspecified;

        /// <summary>
        /// The yield postpones the event until after the current synchronous code, so listeners
        /// subscribed right after Index is set still receive it.
        /// </summary>
        private async void OnIndexChanged(int newIndex)
        {
            //Let Event Handlers be subscribed first.
            await Task.Yield();
            IndexChanged?.Invoke(this, newIndex);
        }

        /// <summary>
        /// async void, so callers cannot await the swap. The old container is disposed and still
        /// referenced during the yield, and the new one is stored only after it.
        /// </summary>
        public async void AddModularStepDataToAttachableAsync(StepContainer stepContainer)
        {
            if (InternalStepContainer != null)
            {
                InternalStepContainer.Dispose();
                await Task.Yield();
            }

            InternalStepContainer = stepContainer;
            OnStepContainerInitialized();
        }

        public event Action<StepContainer> StepContainerInitialized;
        protected virtual void OnStepContainerInitialized()
        {
            StepContainerInitialized?.Invoke(InternalStepContainer);
        }

        /// <summary>
        /// CenterPoint defaults to this object. The cancellation source created here must exist
        /// before any alignment call or StopAlignmentAnimation.
        /// </summary>
        protected virtual void Awake()
        {
            CenterPoint = gameObject;
            MarkInitialTransform();

            _animationForceEndCTS = new CancellationTokenSource();
        }

        /// <summary>
        /// Requires a MeshRenderer on this object or a child; BoundsExtents stays at its default
        /// when there is no MeshCollider on this object.
        /// </summary>
        internal virtual void Initialize()
        {
            SubscribeToCustomGrabber();

            MeshRenderer = gameObject.GetComponentInChildren<MeshRenderer>();
            // Renderer.materials hands out per-renderer material instances, so the captured colors
            // belong to this part only.
            foreach (var material in MeshRenderer.materials)
            {
                _originalColors.Add(material.color);
            }

            if (gameObject.TryGetComponent(out _meshCollider))
            {
                // With bounds extents of (0.1, 0.2, 0.3) and a mean lossy scale of 2,
                // BoundsExtents becomes (0.2, 0.4, 0.6).
                var averageScale = transform.lossyScale.Mean();
                BoundsExtents = _meshCollider.bounds.extents * averageScale;
            }
        }

        /// <summary>
        /// Creates a separate helper object named TransformHelper_&lt;name&gt; at the current world
        /// pose. It is placed under the original parent, and assigning Transform.parent keeps its
        /// world pose.
        /// </summary>
        private void MarkInitialTransform()
        {
            var originTransform = transform;
            OriginalParentTransform = originTransform.parent;
            OriginalTransform = new GameObject($"TransformHelper_{name}")
                .transform;
            OriginalTransform.transform.SetPositionAndRotation(originTransform.position, originTransform.rotation);
            OriginalTransform.parent = OriginalParentTransform;
        }

        /// <summary>
        /// Uses the serialized Grabber when one is assigned; otherwise it takes or adds a
        /// component, warning only when none was present.
        /// </summary>
        protected virtual void SubscribeToCustomGrabber()
        {
            if (Grabber == null)
            {
                if (!gameObject.TryGetComponent<CustomGrabber>(out _))
                {
                    Debug.LogWarning($"Added a missing <i>{nameof(CustomGrabber)}</i> to <b>{GetType().Name}</b>:\n{name}", gameObject);
                }

                Grabber = gameObject.EnsureComponent<CustomGrabber>();
            }
            // Each call registers all three listeners again.
            Grabber.GrabStarted.AddListener(CustomGrabber_OnGrabbingStart);
            Grabber.GrabEnded.AddListener(CustomGrabber_OnGrabbingEnd);
            Grabber.TryingToManipulateStarted.AddListener(CustomGrabber_OnTryingToManipulateStartBase);
        }

        protected virtual void CustomGrabber_OnGrabbingStart(CustomHand customHand)
        {
            IsGrabbed = true;
            UnparentFromStorageObject();
        }

        /// <summary>
        /// Acts only while the part still hangs under its original parent, so a part already moved
        /// out is left alone. The nearest StorageContainerBase above it, itself included, is
        /// skipped over by reparenting to that container's parent with the world pose kept.
        /// SyncTransforms updates colliders at once instead of at the next physics step.
        /// </summary>
        internal virtual void UnparentFromStorageObject()
        {
            if (transform.parent != OriginalParentTransform)
                return;

            var hostStorage = transform.GetComponentInParent<StorageContainerBase>();
            if (hostStorage != null)
            {
                transform.SetParent(hostStorage.transform.parent, true);
                Physics.SyncTransforms();
            }
        }

        protected virtual void CustomGrabber_OnGrabbingEnd(CustomHand customHand)
        {
            IsGrabbed = false;
        }

        /// <summary>
        /// Responsible to compute if all preconditions for interacting with this specific <see cref="Attachable"/> are fulfilled.
        /// </summary>
        protected void CustomGrabber_OnTryingToManipulateStartBase(CustomHand customHand)
        {
            // Only allow interacting if the Assembly is allowed to be manipulate 
            var hostAssembly = GetComponentInParent<AssemblyRoot>();
            // Parts outside any AssemblyRoot always reach the subclass hook; an inactive assembly
            // only logs and skips that hook.
            if (hostAssembly != null && !hostAssembly.AssemblyImportData.IsActive)
            {
                Debug.LogWarning($"Trying to interact with an {nameof(Attachable)} of Type <b>{GetType().Name}</b> of an inactive Assembly!");
                return;
            }

            CustomGrabber_OnTryingToManipulateStart(customHand);
        }

        /// <summary>
        /// Responsible check for any sub class preconditions for interacting with this specific <see cref="Attachable"/>.
        /// </summary>
        protected virtual void CustomGrabber_OnTryingToManipulateStart(CustomHand customHand)
        {

        }

        public void SetCorrectIndex(int correctIndex)
        {
            CorrectIndex = correctIndex;
        }

        internal virtual void SetIsNextInOrder(bool isCorrect)
        {
            IsNextInOrder = isCorrect;
        }

        internal virtual void SetAttachedCorrectly(bool isAttachedCorrectly)
        {
            _isAttachedCorrectly = isAttachedCorrectly;
        }

        public virtual void SetAttachmentMode(AttachmentMode mode)
        {
            _attachmentMode = mode;
        }

        /// <summary>
        /// Order matters: the lock decides manipulation while attached, then the Easy training
        /// override can disable it again. For example, in Easy training, attached correctly and
        /// with isLocked false, manipulation is first enabled, then disabled. Unlocking also
        /// re-enables a disabled grabber component. LockStateChanged is raised every time.
        /// </summary>
        public virtual void SetLockState(bool isLocked)
        {
            IsLockedAfterAttachment = isLocked;
            if (_isAttached)
            {
                Grabber.SetManipulationEnabledState(!IsLockedAfterAttachment);
            }

            // Overwrite Lock State for Training Mode
            if (IsTrainingMode && _difficulty == TrainingDifficulty.Easy && IsAttachedCorrectly)
            {
                Grabber.SetManipulationEnabledState(false);
            }

            if (isLocked == false && Grabber.isActiveAndEnabled == false)
            {
                Grabber.enabled = true;
            }

            OnLockStateChanged(isLocked);
        }
        private void OnLockStateChanged(bool newState)
        {
            LockStateChanged?.Invoke(this, newState);
        }

        /// <summary>
        /// Re-applies the current lock so that changed training or correctness state takes effect.
        /// </summary>
        public virtual void RefreshLockState()
        {
            SetLockState(IsLockedAfterAttachment);
        }

        internal void ToggleAttachmentMode()
        {
            // Any mode other than Realistic switches to Realistic.
            SetAttachmentMode(_attachmentMode == AttachmentMode.Realistic ? AttachmentMode.Simple : AttachmentMode.Realistic);
        }

        internal virtual void OnTrainingModeEnded()
        {
            _isTrainingMode = false;
        }

        internal async Task ResetAttachableAsync(bool isGlobalReset)
        {
            // Storing the task first lets IsResetting report true while a subclass reset is still
            // running.
            _resetTask = ResetState(isGlobalReset);
            await _resetTask;
        }

        /// <summary>
        /// Resets the current state of the attachable in addition to its animation state.
        /// </summary>
        protected virtual Task ResetState(bool isGlobalReset)
        {
            // Clears the speed-up and the animating flag, then fully re-enables the grabber,
            // whatever the lock state. The base version finishes synchronously.
            _animationTimeScale = 1f;
            IsAnimating = false;
            Grabber.Reset();
            Grabber.enabled = true;
            Grabber.SetManipulationEnabledState(true);

            OnReset();
            return Task.CompletedTask;
        }

        protected virtual void OnReset()
        {
            Reset?.Invoke(this, this);
        }

        internal virtual void OnTrainingModeStarted(TrainingDifficulty difficulty)
        {
            _isTrainingMode = true;
            _difficulty = difficulty;
        }

        internal void UpdateDifficulty(object sender, TrainingDifficulty difficulty)
        {
            _difficulty = difficulty;
        }

        internal virtual bool AttachAutomatically()
        {
            return false;
        }

        internal virtual bool ForceDetach()
        {
            return false;
        }

        internal void SetColor(Color color)
        {
            foreach (var material in MeshRenderer.materials)
            {
                material.color = color;
            }
        }

        /// <summary>
        /// Assumes the renderer still has no more materials than were captured in Initialize.
        /// </summary>
        internal void ResetColor()
        {
            for (var i = 0; i < MeshRenderer.materials.Length; i++)
            {
                MeshRenderer.materials[i].color = _originalColors[i];
            }
        }

        /// <summary>
        /// Blends every material from a start color to an end color. The start is either the given
        /// color for all materials or each material's current color; the end is either the given
        /// color or each captured original. For example, red to null at progress 0.5 with no ease
        /// leaves each material halfway between red and its original color, and all defaults at
        /// progress 1 equal ResetColor.
        /// </summary>
        internal void SetColor(Color? originalColor = null, Color? targetColor = null, float lerpProgress = 1f, Ease? ease = null)
        {
            if (MeshRenderer == null)
                return;

            lerpProgress = Mathf.Clamp01(lerpProgress);
            // Eased with DOVirtual.EasedValue, so the ease curve shapes the blend while the
            // endpoints stay fixed at 0 and 1.
            var progress = ease.HasValue ? DOVirtual.EasedValue(0, 1, lerpProgress, ease.Value) : lerpProgress;

            int parametersCount = _originalColors.Count;
            var originalColors = originalColor != null ? Enumerable.Repeat(originalColor.Value, parametersCount).ToArray() : MeshRenderer.materials.Select(material => material.color).ToArray();
            var targetColors =  targetColor != null ? Enumerable.Repeat(targetColor.Value, parametersCount).ToArray() : _originalColors.ToArray();

            for (var i = 0; i < MeshRenderer.materials.Length; i++)
            {
                MeshRenderer.materials[i].color = Color.Lerp(originalColors[i], targetColors[i], progress);
            }
        }

        protected virtual void HighlightCounterPart()
        {
            if (OriginalCounterPart != null)
                OriginalCounterPart.Highlight();
        }

        protected virtual void UnHighlightCounterPart()
        {
            if (OriginalCounterPart != null)
                OriginalCounterPart.UnHighlight();
        }

        protected void StopAlignmentAnimation()
        {
            // Cancels the force-end source; the catch in AlignToTargetPositionAsync reads its
            // state to tell a forced end apart from other cancellations.
            _animationForceEndCTS.Cancel();
        }

        private void ForceCompleteAlignmentAnimation()
        {
            // Jumps both tweens to their end values.
            _translationTween.Complete();
            _rotationTween.Complete();
        }

        protected async Task AlignToTargetPositionAsync(Transform transformToMove, Transform targetTransform, CancellationToken ct)
        {
            // Stops an earlier alignment and yields once so that its catch and finally run before
            // the tween fields are overwritten.
            if (IsAnimating)
            {
                StopAlignmentAnimation();
                await Task.Yield();
            }

            // Skip Animating when both Poses are approximately identical
            if (IsAlignedWithTargetPosition)
            {
                Debug.LogWarning("Skipping Alignment Tween since the Start- & Endpoint are almost identical..", transformToMove);
                transformToMove.SetPositionAndRotation(targetTransform.position, targetTransform.rotation);
                return;
            }

            var tweenTarget = targetTransform.position;
            // Maps distance from the range 0..AlignmentMaxDistance onto the duration range. With
            // the defaults, Clamp keeps the result between 0.25 and 3 seconds, whatever RemapRange
            // returns for distances beyond 1.5.
            var animationDuration = Mathf.Clamp(
                Vector3.Distance(transformToMove.position, tweenTarget).RemapRange(0,
                    AlignmentMaxDistance,
                    _alignmentMinMaxDuration.x, 
                    _alignmentMinMaxDuration.y),
                _alignmentMinMaxDuration.x,
                _alignmentMinMaxDuration.y
            );

            _translationTween = transformToMove.DOMove(tweenTarget, animationDuration).SetEase(_alignmentEase);
            _translationTween.timeScale = _animationTimeScale;
            _rotationTween = transformToMove.DORotateQuaternion(targetTransform.rotation, animationDuration)
                .SetEase(_alignmentEase);
            _rotationTween.timeScale = _animationTimeScale;

            // Remembers whether manipulation was allowed before the animation so that finally can
            // restore it.
            var grabState = !Grabber.IsManipulationDisabled;

            try
            {
                Grabber.SetManipulationEnabledState(false);
                IsAnimating = true;
                await UniTask.WhenAll(_translationTween.ToUniTask(TweenCancelBehaviour.Kill, ct),
                    _rotationTween.ToUniTask(TweenCancelBehaviour.Kill, ct));
            }
            catch (Exception ex)
            {
                // A forced end kills both tweens, resets the speed and returns without a retry.
                // Cancellation through ct and any other failure fall through to the retry check
                // after finally.
                switch (ex)
                {
                    // Task was canceled because it was forced to end
                    case OperationCanceledException _ when _animationForceEndCTS.IsCancellationRequested:
                        _translationTween.Kill();
                        _rotationTween.Kill();
                        _animationTimeScale = 1f;
                        IsAnimating = false;
                        return;
                    case OperationCanceledException _:
                        break;
                    default:
                        Debug.LogError($"Failed to animate the Attachable to the specified Target Pose:\n{ex.AggregateMessages()}");
                        break;
                }
            }
            finally
            {
                //Only unlock when custom lock state mustn't be respected.
                Grabber.SetManipulationEnabledState(!IsPreAssembled && grabState);

                // Reset Cancellation Token
                _animationForceEndCTS.Dispose();
                _animationForceEndCTS = new CancellationTokenSource();
            }

            // Retry alignment if animation ended but transforms are not aligned correctly. 
            if (!IsAlignedWithTargetPosition)
            {
                // Each retry runs twice as fast and times itself from the remaining distance: 1,
                // then 2, then 4.
                _animationTimeScale *= 2;
                await AlignToTargetPositionAsync(transformToMove, targetTransform, ct);
            }

            IsAnimating = false;
            _animationTimeScale = 1f;
        }

        /// <summary>
        /// Static, so a change applies to every instance's duration mapping.
        /// </summary>
        public static float AlignmentMaxDistance { get; internal set; } = 1.5f;

        [SerializeField]
        protected Vector2 _alignmentMinMaxDuration = new Vector2(0.25f, 3f);

        [SerializeField]
        private float _animationOffsetThreshold = 0.0001f;

        protected CancellationTokenSource _animationForceEndCTS;

        [SerializeField]
        protected Ease _alignmentEase = Ease.InOutSine;

        /// <summary>
        /// Applied to newly created tweens, and carried into retries, so after a speed-up of 5 a
        /// retry runs at 10. It returns to 1 on completion, on a forced end and in ResetState.
        /// </summary>
        [SerializeField]
        private float _animationTimeScale = 1f;

        private Tweener _translationTween;

        private Tweener _rotationTween;

        public bool TrySpeedUpCurrentAlignmentAnimation(float speedUpFactor = 5f)
        {
            if (!IsAnimating)
                return false;
            // The log is written only when an alignment is actually running.
            Debug.Log("Accelerating Alignment Animation..", gameObject);

            _animationTimeScale = speedUpFactor;
            // Both tweens reach the new time scale over 0.25 seconds instead of jumping to it.
            _translationTween.DOTimeScale(_animationTimeScale,0.25f);
            _rotationTween.DOTimeScale(_animationTimeScale, 0.25f);
            return true;
        }

        /// <summary>
        /// The latest reset started through ResetAttachableAsync; IsResetting reads it.
        /// </summary>
        private Task _resetTask;
    }
}

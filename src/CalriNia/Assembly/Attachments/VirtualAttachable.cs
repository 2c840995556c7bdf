/*
 * Attaches and detaches an attachable by toggling rather than by physical placement. Outside
 * training mode, a manipulation-start gesture flips the state unless BlockInteractions is set, and
 * being selected as next in order attaches it automatically. Attaching runs through
 * AttachAutomatically, which stops manipulation and unhighlights the counterpart before raising
 * OnAttached; detaching runs through ForceDetach and OnDetached. A lazily created ColorPulse shows
 * highlighting only while the app is in admin mode. App, order, step and interactivity events are
 * subscribed during setup and removed in OnDestroy, and step events are also removed on a global
 * reset.
 */
using DG.Tweening;

using CalriNia.Assembly.Core;
using CalriNia.Assembly.InputFeatures;
using CalriNia.Assembly.Utilities;

using System.Threading.Tasks;

using UnityEngine;

using Microsoft.MixedReality.Toolkit;
using Microsoft.MixedReality.Toolkit.Utilities;
using Cysharp.Threading.Tasks;

namespace CalriNia.Assembly.Attachments
{
    public class VirtualAttachable : Attachable
    {
        public override Core.Definitions.AttachedPartType AttachableType => Core.Definitions.AttachedPartType.Virtual;
        /// <summary>
        /// Being attached counts as correct here, because no placement check exists for this type.
        /// </summary>
        public override bool IsAttachedCorrectly => _isAttached;

        [field: SerializeField] public Color AdminPulseColor { get; private set; } = Color.cyan;
        [field: SerializeField] public float PulseDuration { get; private set; } = 0.75f;

        /// <summary>
        /// When true, manipulation-start gestures no longer toggle the state; the value is written
        /// from kinematic interactivity changes.
        /// </summary>
        [field: SerializeField] public bool BlockInteractions { get; private set; }
        /// <summary>
        /// Objects flagged this way are set active again on every app mode switch.
        /// </summary>
        [field: SerializeField] public bool IsDummyObject { get; internal set; }

        //Pulse when in admin Mode
        private ColorPulse _colorPulse; //Cache

        /// <summary>
        /// Stays null when no handler component exists, which OnDestroy checks before
        /// unsubscribing.
        /// </summary>
        private KinematicInteractionHandler _kinematicInteractionHandler; //Cache

        /// <summary>
        /// Records whether the last mode switch was to Admin; SetHighlightingState ANDs with it, so
        /// the pulse stays off in every other mode.
        /// </summary>
        private bool _switchedToAdminMode = false;

        #region Set Up

        /// <summary>
        /// Each subscription made here has a matching removal in OnDestroy.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();

            AppManager.CurrentAssemblySwitched += AppManager_CurrentAssemblySwitched;
            AppManager.AppModeSwitched += AppManager_AppModeSwitched;
            SelectedAsNextInOrder += HandleOrderChange;

            AttachmentManager.Initialized += AttachmentManager_Initialized;
        }

        private void AttachmentManager_Initialized(object sender, AttachmentManager e)
        {
            // The handler removes itself first, so it runs once per instance.
            AttachmentManager.Initialized -= AttachmentManager_Initialized;
            if (TryGetComponent(out _kinematicInteractionHandler))
            {
                // InteractivityChanged is a static event on the type, so every handler instance
                // raises it; the handler method filters by sender.
                KinematicInteractionHandler.InteractivityChanged += KinematicInteractionHandler_InteractivityChanged;
                _kinematicInteractionHandler.DoBlockInteractions = true;
            }
        }

        private void KinematicInteractionHandler_InteractivityChanged(KinematicInteractionHandler kinematicInteractionHandler, bool canBeInteractedWith)
        {
            // Reacts to its own handler or to a handler on any child object, and ignores unrelated
            // objects.
            if (kinematicInteractionHandler == _kinematicInteractionHandler || kinematicInteractionHandler.transform.IsChildOf(transform))
                BlockInteractions = canBeInteractedWith;
        }
        #endregion

        /// <summary>
        /// SetupAdminPulse must run first, because SetHighlightingState dereferences _colorPulse.
        /// </summary>
        internal void Init()
        {
            SetupAdminPulse();
            Initialize();
            if (_isTrainingMode) SetHighlightingState(newState: false);
        }

        private void SetHighlightingState(bool newState)
        {
            // Example: admin mode with newState true enables the pulse; admin with false, or any
            // non-admin mode, disables it.
            _colorPulse.enabled = _switchedToAdminMode && newState;
        }
        protected override void OnAttached(object sender, Attachable attachable)
        {
            base.OnAttached(sender, attachable);
            SetAttachedCorrectly(true);

            // In admin mode the pulse stays on after attaching only in training mode for
            // attachables that have steps.
            SetHighlightingState(_isTrainingMode && attachable.HasSteps);

        }
        protected override void OnDetached(object sender, Attachable attachable)
        {
            base.OnDetached(sender, attachable);

            // After detaching, highlighting returns whenever the app is in admin mode.
            SetHighlightingState(AppManager.CurrentAppMode == Core.Definitions.AppMode.Admin);
        }

        protected override void OnStepContainerInitialized()
        {
            base.OnStepContainerInitialized();
            if (InternalStepContainer != null)
            {
                // These subscriptions are removed in OnDestroy, and also in ResetState on a global
                // reset.
                InternalStepContainer.StepConfirmed += StepContainer_StepConfirmed;
                InternalStepContainer.StepUndone += StepContainer_StepUndone;
            }
        }
        private void StepContainer_StepConfirmed(object sender, ModularSystem.Core.Step step)
        {
            // Partial confirmation keeps the highlight; it switches off only when every step is
            // confirmed.
            if (!InternalStepContainer.HasAllStepsConfirmed) return;
            SetHighlightingState(false);
        }
        private void StepContainer_StepUndone(object sender, ModularSystem.Core.Step step)
        {
            // Undoing any single step requests highlighting again.
            SetHighlightingState(true);
        }

        #region Grabbing
        protected override void SubscribeToCustomGrabber()
        {
            if (Grabber == null)
            {
                if (!gameObject.TryGetComponent<CustomGrabber>(out _))
                {
                    Debug.LogWarning($"Added a missing <i>{nameof(CustomGrabber)}</i> to <b>{GetType().Name}</b>:\n{name}", gameObject);
                }
                // Guarantees a grabber exists before the listener below is added; the warning
                // above is logged only when the component had to be created.
                Grabber = gameObject.EnsureComponent<CustomGrabber>();
            }

            Grabber.TryingToManipulateStarted.AddListener(CustomGrabber_OnTryingToManipulateStartBase);
        }
        #endregion

        #region App Events
        private void AppManager_CurrentAssemblySwitched(AppManager.AssemblyImportArgs assemblyImportArgs)
        {
            // Switching assemblies disables manipulation on this grabber.
            if (Grabber != null) Grabber.SetManipulationEnabledState(false);
        }
        private void AppManager_AppModeSwitched(object sender, Core.Definitions.AppMode appMode)
        {
            _switchedToAdminMode = appMode == Core.Definitions.AppMode.Admin;

            //Virtual Dummy Objects always disable automatically when the App is not visible; Hence they need to be re-enabled.
            if (IsDummyObject)
            {
                Debug.Log($"Re-enabling Dummy Object \"{name}\"..", gameObject);
                gameObject.SetActive(true);
            }

            // The pulse is created on the first switch to admin and reused afterwards.
            if (_switchedToAdminMode) SetupAdminPulse();

            //Highlight on Admin
            if (_colorPulse != null) SetHighlightingState(_switchedToAdminMode);
        }
        private void SetupAdminPulse()
        {
            //Create ColorPulse if necessary
            if (_colorPulse == null)
            {
                _colorPulse = gameObject.AddComponent<ColorPulse>();
                _colorPulse.Initialize(AdminPulseColor, new TweenProperties(UnityEngine.Random.Range(0.5f, 1f), Ease.InOutSine), null); //Random float to de-synchronize multiple pulses
            }
        }
        private void HandleOrderChange(object sender, bool isNextInOrder)
        {
            var attachmentManager = AppManager.CurrentAssemblyData.AttachmentManager;

            //Attach automatically if we are both the next correct Attachable to be attached and the Attachment Manager is not undoing stuff
            if (isNextInOrder && attachmentManager.NextCorrectAttachable == this && !attachmentManager.IsUndoing)
            {
                // Fire-and-forget: the async void call is not awaited, so HandleOrderChange
                // returns before attachment may happen.
                VirtuallyAttachAsync();
            }
        }
        private async void VirtuallyAttachAsync()
        {
            // Outside training, and while training is not starting, attachment happens
            // synchronously in this call.
            if (!_isTrainingMode && !AppManager.CurrentAssemblyData.AttachmentManager.IsStartingTraining)
            {
                AttachAutomatically();
                return;
            }

            // Defers the rest, so CurrentAttachable is read after the code that triggered this
            // call has continued.
            await Task.Yield();

            var currentAttachable = AppManager.CurrentAssemblyData.AttachmentManager.CurrentAttachable;
            if (currentAttachable != null)
            {
                // Example: if the current attachable has steps and one is still unconfirmed or
                // ungenerated, it returns without attaching; if it has no steps, attachment
                // proceeds.
                if ((currentAttachable.HasSteps && currentAttachable.HasUngeneratedSteps) ||
                    (currentAttachable.HasSteps && currentAttachable.HasUnconfirmedSteps)) return;
            }

            AttachAutomatically();
        }

        internal override bool AttachAutomatically()
        {
            // Already attached returns false, so repeated calls change nothing; true means
            // OnAttached was raised.
            if (_isAttached) return false;

            //Hotfix preventing a buggy counterpart Object to appear
            Grabber.ForceEndManipulation(Handedness.Both);
            Grabber.SetManipulationEnabledState(false);
            //Stop highlighting it
            UnHighlightCounterPart();

            // Passes itself as both sender and attachable.
            OnAttached(this, this);
            return true;
        }
        #endregion

        internal override bool ForceDetach()
        {
            // Returns whether it was attached before the call, so false means nothing was
            // detached.
            var result = _isAttached;
            if (_isAttached)
            {
                Debug.LogWarning($"Force-Detaching <b>'{Index}'</b> <i>\"{name}\"</i>", gameObject);
                // Outside training mode, the tooltip is set back to CorrectIndex before the detach
                // is raised.
                if (!IsTrainingMode && ToolTipHandler != null) ToolTipHandler.SetToolTip(CorrectIndex);
                OnDetached(this, this);
            }
            return result;
        }

        protected override void CustomGrabber_OnTryingToManipulateStart(CustomHand customHand)
        {
            // Training mode ignores manual toggles, so attachment then comes only through order
            // selection.
            if (_isTrainingMode || BlockInteractions) return;
            ToggleState();
        }

        protected override void CustomGrabber_OnGrabbingStart(CustomHand customHand)
        {
            if (IsGrabbed) return;
            Debug.LogError("GRABBING START");
        }
        protected override void CustomGrabber_OnGrabbingEnd(CustomHand customHand)
        {
            Debug.LogError("GRABBING END");

            // Returns while any hand is still pressed, so the base handler runs only once the last
            // hand releases.
            if (Grabber.HandsPressedArray.Count > 0) { return; } // wait until the last hand release
            base.CustomGrabber_OnGrabbingEnd(customHand);
        }

        public override void SetLockState(bool isLocked)
        {
            // IsLockedAfterAttachment becomes true whatever isLocked is; unlocking only re-enables
            // a disabled grabber.
            IsLockedAfterAttachment = true;
            if (!isLocked && !Grabber.isActiveAndEnabled) Grabber.enabled = true;
        }

        private void ToggleState()
        {
            // Uses the state before toggling: an attached object being detached gets highlighting
            // requested, and a detached one being attached gets it cleared.
            if(!_isTrainingMode) SetHighlightingState(_isAttached);

            //Detach if previously attached
            if (_isAttached)
            {
                ForceDetach();
            }
            //Attach if previously detached
            else
            {
                VirtuallyAttachAsync();
            }
        }

        protected override async Task ResetState(bool isGlobalReset)
        {
            //Simple check for modified transforms (Execution order issues can be identified)
            if (!transform.localPosition.IsApproximately(OriginalTransform.localPosition) || !transform.localRotation.IsApproximately(OriginalTransform.localRotation))
                Debug.LogWarning("The Virtual Attachable was modified and does not match its intended Pose anymore..", gameObject);

            Grabber.Reset();//Only call virtual after the Attachable was reset!
            Grabber.enabled = true;
            // The grabber ends up enabled with manipulation switched off.
            Grabber.SetManipulationEnabledState(false);

            OnReset();

            // Detaching follows OnReset, and the proxy is disposed first only on a global reset.
            if (_isAttached)
            {
                //if there is a proxy Detach then wait until it is destroyed
                if (Proxy != null && isGlobalReset)
                {
                    Proxy.Dispose();
                    // Waits until the Proxy reference compares equal to null, then yields once
                    // more before detaching.
                    await UniTask.WaitUntil(() => Proxy == null);
                    await Task.Yield();
                }

                ForceDetach();
            }

            // Step handlers are removed only on a global reset; a local reset keeps them.
            if (InternalStepContainer != null && isGlobalReset)
            {
                InternalStepContainer.StepConfirmed -= StepContainer_StepConfirmed;
                InternalStepContainer.StepUndone -= StepContainer_StepUndone;
            }
        }

        private void OnDestroy()
        {
            AppManager.CurrentAssemblySwitched -= AppManager_CurrentAssemblySwitched;
            AppManager.AppModeSwitched -= AppManager_AppModeSwitched;
            SelectedAsNextInOrder -= HandleOrderChange;

            if (InternalStepContainer != null)
            {
                InternalStepContainer.StepConfirmed -= StepContainer_StepConfirmed;
                InternalStepContainer.StepUndone -= StepContainer_StepUndone;
            }

            if (_kinematicInteractionHandler != null)
            {
                KinematicInteractionHandler.InteractivityChanged -= KinematicInteractionHandler_InteractivityChanged;
            }
        }
    }
}

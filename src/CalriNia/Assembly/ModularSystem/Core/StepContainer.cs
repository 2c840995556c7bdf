/*
 * Owns the ordered modular steps of one attachable part and drives their creation, visibility,
 * confirmation order and teardown. Steps come from an existing list, or are generated lazily from
 * StepData on the part's first attach (training), or, for screws, from the StepData of the
 * counterpart the screw is attached to. CurrentStepIndex walks through StepList as steps are
 * confirmed or undone, and UpdateVisibility turns it into which steps are enabled. Steps report
 * their destruction and manual confirmation back through events that keep StepList and
 * StepDataList aligned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Cysharp.Threading.Tasks;
using CalriNia.Assembly.Attachments;
using CalriNia.Assembly.Core;
using CalriNia.Assembly.Core.Definitions;
using CalriNia.Assembly.ModularSystem.Core.Definitions;
using CalriNia.Assembly.ToolTips.Definitions;
using CalriNia.Assembly.Utilities;
using Microsoft.MixedReality.Toolkit.Utilities;
using UnityEngine;

namespace CalriNia.Assembly.ModularSystem.Core
{
    [Serializable]
    public class StepContainer : IDisposable
    {
        /// <summary>
        /// Public delegate fields, not events; generation adds their current value to each step's
        /// OnConfirmed and OnUndo, so handlers added to these fields afterwards are not reached by
        /// those steps.
        /// </summary>
        public EventHandler<Step> StepConfirmed;
        public EventHandler<Step> StepUndone;

        private ModularSystemManager _modularSystemManager;
        /// <summary>
        /// Set once steps have been built; generation runs only while it is false, and
        /// ClearStepsAsync resets it so a later attach can build again.
        /// </summary>
        private bool _hasSteps;
        private bool _isPreassembled;
        private bool _hasVirtualReference;

        public static event Action<StepContainer> StepContainerDeleted;
        public static event Action<StepData> InvalidStepDataDetected;
        public static event Action<Attachable, int> IndexesChanged;

        [field: SerializeField]
        public List<StepData> StepDataList { get; private set; } = new List<StepData>();

        [field: SerializeField]
        public Attachable ReferencedAttachable { get; private set; }

        [field: SerializeField]
        public List<Step> StepList { get; private set; } = new List<Step>();

        [field: SerializeField]
        public int Index { get; private set; }

        [field: SerializeField]
        public int CurrentStepIndex { get; private set; }

        /// <summary>
        /// Requires that steps were built and that StepList is not empty.
        /// </summary>
        public bool IsInitialized => _hasSteps && StepList?.Any() != false;
        public bool IsValidTarget => _modularSystemManager.HasStepDataForIndex(Index);
        public bool HasUnconfirmedSteps => StepList.FindAll(step => !step.IsConfirmed).Any();
        public bool HasConfirmedSteps => StepList.FindAll(step => step.IsConfirmed).Any();
        /// <summary>
        /// Also true for an empty StepList, since zero confirmed equals zero steps.
        /// </summary>
        public bool HasAllStepsConfirmed => StepList.FindAll(step => step.IsConfirmed).ToList().Count == StepList.Count;
        public bool IsGeneratingSteps { get; private set; }

        public StepContainer(Attachable referencedAttachable, List<Step> steps, ModularSystemManager modularSystemManager)
        {
            // Wraps steps that already exist. Each AddStep raises CurrentStepIndex, but the value
            // is then overwritten with the last position, e.g. three steps give CurrentStepIndex
            // 2.
            _modularSystemManager = modularSystemManager;
            ReferencedAttachable = referencedAttachable;
            _isPreassembled = referencedAttachable.IsPreAssembled;
            _hasVirtualReference = referencedAttachable.AttachableType == AttachedPartType.Virtual;

            Index = referencedAttachable.Index;
            var stepCount = steps.Count;

            for (int i = 0; i < stepCount; i++)
            {
                AddStep(steps[i]);
            }

            CurrentStepIndex = stepCount - 1;

            RefreshSubIndexes();
            _hasSteps = true;
            SubscribeToEvents();
            Debug.Log($"[{GetType().Name}] Created {nameof(StepContainer)} with <b>'x{steps.Count}'</b> Steps for <b>'#{Index}'</b> <i>\"{referencedAttachable.gameObject.name}\"</i>",
                      ReferencedAttachable.gameObject);
        }

        internal void AddStep(Step step)
        {
            // Init binds the step to this container's Index and runs even for a duplicate step;
            // CurrentStepIndex is raised in that case too.
            step.Init(step.Data, Index);
            CurrentStepIndex++;

            if (!StepList.Contains(step))
            {
                StepList.Add(step);
                StepDataList.Add(step.Data);

                step.OnDestructionRequested += DestroyStepCompletely;
                step.OnManualConfirm += HandleManualConfirm;
                step.IsManaged = true;

                // Renumbers every step after each addition so sub-indexes stay 1-based and
                // gapless.
                RefreshSubIndexes();
            }
            else
            {
                var stepGameObject = step.gameObject;
                Debug.LogWarning($"[{GetType().Name}] This Step (\"{stepGameObject.name}\") has already been added to the List of Steps!", stepGameObject);
            }
        }

        private void DestroyStepCompletely(object sender, Step step)
        {
            // A destroyed Unity step compares equal to null through Unity's overloaded equality,
            // so this branch also catches steps destroyed before their request arrives.
            if (step == null)
            {
                Debug.LogWarning($"[{GetType().Name}] The Step - {step.Data.GetDerivedType().Name} was already destroyed!");
                return;
            }

            step.OnDestructionRequested -= DestroyStepCompletely;
            step.OnManualConfirm -= HandleManualConfirm;
            step.OnConfirmed -= StepConfirmed;
            step.OnUndo -= StepUndone;
            step.IsManaged = false;

            // Step data is removed as well only outside training; in training the StepData
            // survives and only the step object goes away.
            DestroyStep(step, !ReferencedAttachable.IsTrainingMode);
        }

        #region Constructors

        // Training
        public StepContainer(int index, Attachable referencedAttachable, List<StepData> stepDataList, ModularSystemManager modularSystemManager)
        {
            // Training: no steps are created here; the part's first Attached event triggers
            // GenerateTrainingStepsAsync, which then removes that subscription itself.
            _modularSystemManager = modularSystemManager;
            Index = index;
            ReferencedAttachable = referencedAttachable;
            StepDataList = stepDataList;
            CurrentStepIndex = 0;

            ReferencedAttachable.Attached += GenerateTrainingStepsAsync;
            SubscribeToEvents();

            Debug.Log($"[{GetType().Name}] Created {nameof(StepContainer)} with <b>'x{stepDataList.Count}'</b> StepData for <b>'#{Index}'</b> <i>\"{referencedAttachable.gameObject.name}\"</i>",
                      ReferencedAttachable.gameObject);
        }

        // Screws
        public StepContainer(Attachable referencedAttachable, ModularSystemManager modularSystemManager)
        {
            // Screw: Index and StepData are unknown here; both come from the counterpart on each
            // attach and are dropped again on detach.
            _modularSystemManager = modularSystemManager;
            ReferencedAttachable = referencedAttachable;
            CurrentStepIndex = 0;

            ReferencedAttachable.Attached += Screw_Attached;
            ReferencedAttachable.Detached += Screw_Detached;

            Debug.Log($"[{GetType().Name}] Created StepContainer for Screw \"{referencedAttachable.gameObject.name}\"", ReferencedAttachable.gameObject);
        }

        private void Screw_Attached(object sender, Attachable e)
        {
            if (e.AttachableType != AttachedPartType.Screw)
            {
                Debug.LogError($"[{GetType().Name}] Aborting to fetch StepData - The given Attachable is not a Screw!", e.gameObject);
                return;
            }

            var screw = e as Attachments.Screws.Screw;
            // The screw takes the Index of the part it is screwed into, so its steps are looked up
            // and numbered under that part's index.
            Index = screw.CurrentCounterPart.Index;
            StepDataList = _modularSystemManager.GetStepDataByIndex(Index);

            // Without data for that index the container stays idle and unsubscribed until the next
            // attach.
            if (StepDataList?.Any() != true)
            {
                return;
            }

            // Subscribed per attach; Screw_Detached removes the same handlers, so repeated attach
            // and detach cycles do not stack them.
            SubscribeToEvents();
            GenerateTrainingStepsAsync(this, ReferencedAttachable);
        }

        private async void Screw_Detached(object sender, Attachable attachable)
        {
            // Also drops the tool-tip handler added during generation.
            UnsubscribeFromEvents();
            AttachmentManager.ToolTipUpdateRequested -= HandleToolTipState;

            if (!IsInitialized)
            {
                return;
            }

            // ClearStepsAsync resets _hasSteps, which lets the next attach generate steps again,
            // possibly for a different counterpart.
            await ClearStepsAsync();
            StepDataList.Clear();
        }

        #endregion

        private async void GenerateTrainingStepsAsync(object sender, Attachable e)
        {
            // Stays true through generation and one further yield, so code polling it only sees
            // false after the steps are set up.
            IsGeneratingSteps = true;
            await GenerateStepsForTrainingModeAsync();
            await Task.Yield();
            IsGeneratingSteps = false;
        }

        private async Task GenerateStepsForTrainingModeAsync()
        {
            // Run-once guard: both the lazy training trigger and Screw_Attached can reach here.
            if (_hasSteps)
            {
                return;
            }

            // Removes the lazy trigger so later attaches only update visibility.
            ReferencedAttachable.Attached -= GenerateTrainingStepsAsync;
            _isPreassembled = ReferencedAttachable.IsPreAssembled;
            _hasVirtualReference = ReferencedAttachable.AttachableType == AttachedPartType.Virtual;
            _hasSteps = true;

            var attachableGameObject = ReferencedAttachable.gameObject;
            var generatedStepCount = StepDataList.Count;

            Debug.Log($"[{GetType().Name}] Generating <b>'{generatedStepCount}'</b> Modular Step(s) for <b>'#{Index}'</b> <i>\"{attachableGameObject.name}\"</i>", attachableGameObject);

            var invalidSteps = new List<Step>();
            foreach (StepData stepData in StepDataList)
            {
                // Steps are created and awaited one at a time, so StepList order follows
                // StepDataList order; DestroyStep relies on this when mapping a sub-index to a
                // data entry.
                var currentStep = await _modularSystemManager.CreateStepFromSavedDataAsync(stepData, ReferencedAttachable);
                // The count includes this entry itself, so 1 means no other data shares its
                // CorrectIndex, e.g. CorrectIndex values 1, 1, 2 mark only the third step as sole.
                if (StepDataList.FindAll(x => x.CorrectIndex == stepData.CorrectIndex).Count == 1)
                {
                    currentStep.IsSoleStep = true;
                }

                StepList.Add(currentStep);
                currentStep.OnConfirmed += StepConfirmed;
                currentStep.OnUndo += StepUndone;
                currentStep.OnDestructionRequested += DestroyStepCompletely;
                currentStep.OnManualConfirm += HandleManualConfirm;

                // Waits for initialization before checking GameObjectReference, so the check sees
                // the step's final data.
                await UniTask.WaitUntil(() => currentStep.IsInitialized);

                if (currentStep.Data.GameObjectReference == null)
                {
                    Debug.LogWarning($"[{GetType().Name}] Detected an invalid Step with Type <b>\"{currentStep.GetType().Name}\"</b>!");
                    OnInvalidStepDataDetection(currentStep.Data);
                    invalidSteps.Add(currentStep);
                }

                currentStep.IsManaged = true;
            }

            if (invalidSteps.Any())
            {
                int invalidStepCount = invalidSteps.Count;

                foreach (Step invalidStep in invalidSteps)
                {
                    // Deletion is not awaited; the wait below polls until StepList has shrunk by
                    // the number of invalid steps, e.g. 5 generated with 2 invalid waits for a
                    // count of 3.
                    invalidStep.DeleteAsync(true);
                }

                await UniTask.WaitUntil(() => StepList.Count == generatedStepCount - invalidStepCount);
                Debug.Log($"[{GetType().Name}] Successfully removed all invalid Steps <b>('x{invalidStepCount}')</b> from the current Training iteration..");
            }

            // Tool tips, visibility and sub-indexes are set only after invalid steps are gone, so
            // numbering starts at 1 without gaps.
            SetupToolTipVisibilityChain();
            UpdateVisibility();
            UpdateIndexes(this, Index);
        }

        private void SubscribeToEvents()
        {
            // Both handlers react to the same change: one renumbers the steps, the other re-raises
            // it through the static IndexesChanged event.
            ReferencedAttachable.IndexChanged += UpdateIndexes;
            ReferencedAttachable.IndexChanged += OnIndexesChanged;
            ReferencedAttachable.Attached += Attachable_Attached;
            ReferencedAttachable.Detached += Attachable_Detached;
        }

        private void UnsubscribeFromEvents()
        {
            ReferencedAttachable.IndexChanged -= UpdateIndexes;
            ReferencedAttachable.IndexChanged -= OnIndexesChanged;
            ReferencedAttachable.Attached -= Attachable_Attached;
            ReferencedAttachable.Detached -= Attachable_Detached;
        }

        private async void Attachable_Attached(object sender, Attachable attachable)
        {
            _isPreassembled = attachable.IsPreAssembled;
            _hasVirtualReference = attachable.AttachableType == AttachedPartType.Virtual;

            // Steps of preassembled or virtual parts live under the part's proxy while attached,
            // and are moved back in Attachable_Detached.
            if (_isPreassembled || _hasVirtualReference)
            {
                // The proxy may not exist yet when Attached fires, so this polls until it is
                // assigned.
                await UniTask.WaitUntil(() => attachable.Proxy != null);

                AttachableProxy attachableProxy = attachable.Proxy;
                // Only steps still parented directly to the attachable are moved; the list read is
                // the attachable's own InternalStepContainer.
                foreach (Step step in attachable.InternalStepContainer.StepList.Where(step => step.transform.parent == attachable.transform))
                {
                    var stepComponent = (Component) step;
                    // First position and rotation are cached, so that they can be reapplied after reparenting the steps to the correct proxy.
                    var cachedStepPose = stepComponent.transform.GetLocalPoseFromTransform(false);
                    stepComponent.transform.SetParent(attachableProxy.transform, false);
                    stepComponent.transform.ApplyLocalPoseToTransform(cachedStepPose);
                }
            }

            UpdateVisibility();
        }

        private void Attachable_Detached(object sender, Attachable attachable)
        {
            if (_isPreassembled || _hasVirtualReference)
            {
                try
                {
                    foreach (Step step in StepList)
                    {
                        // A null attachable, or one whose scene reports no root objects, is
                        // treated as being torn down, and its steps are left where they are.
                        if (attachable == null || attachable.gameObject.scene.rootCount == 0)
                        {
                            Debug.LogWarning($"Cannot detach Attachable as it is currently being destroyed..");
                            continue;
                        }
                        
                        // With worldPositionStays false each step keeps its local pose, now
                        // relative to the attachable.
                        step.transform.SetParent(attachable.transform, false);
                    }
                }
                catch (Exception e)
                {
                    Debug.LogWarning($"[{GetType().Name}] Could not properly reparent Steps on detachment:\n{e.AggregateMessages()}");
                }
            }

            UpdateVisibility();
        }

        #region Tool Tips

        private void SetupToolTipVisibilityChain()
        {
            // Subscribed in every mode; HandleToolTipState itself ignores updates outside
            // training.
            AttachmentManager.ToolTipUpdateRequested += HandleToolTipState;

            if (!_modularSystemManager.IsTrainingMode)
            {
                return;
            }

            foreach (Step step in StepList)
            {
                var currentVisibilityAffectors = AttachmentManager.CurrentToolTipVisibilityAffectors;
                // Tool tips start shown only at Easy difficulty with order visibility on; a
                // missing affector set counts as hidden.
                step.ToolTipState = currentVisibilityAffectors is {Difficulty: TrainingDifficulty.Easy, ShowOrderVisibility: true};
            }
        }

        #endregion

        #region Visibility & Order related

        private void UpdateVisibility()
        {
            if (StepList.Count == 0)
            {
                return;
            }

            // Hide all ModularSteps in training while the target is not attached
            if (ReferencedAttachable.IsAttached == false)
            {
                foreach (Step step in StepList)
                {
                    // A detached part hides its steps in training; outside training they stay
                    // enabled but lose their tool tips.
                    step.SetEnabledState(newState: !_modularSystemManager.IsTrainingMode);
                    if (!_modularSystemManager.IsTrainingMode)
                    {
                        step.SetToolTipStateAsync(false);
                    }
                }

                return;
            }

            // Show only the current in Training
            if (_modularSystemManager.IsTrainingMode)
            {
                // Example: with three steps and CurrentStepIndex 1 only the second is enabled;
                // once CurrentStepIndex reaches StepList.Count every step is hidden.
                for (int i = 0; i < StepList.Count; i++)
                {
                    StepList[i].SetEnabledState(i == CurrentStepIndex);
                }
            }
            else // Show all while not in training mode
            {
                foreach (Step step in StepList)
                {
                    step.SetEnabledState(true);
                }
            }
        }

        private void UpdateIndexes(object sender, int newIndex)
        {
            Index = newIndex;

            for (int i = 0; i < StepList.Count; i++)
            {
                // Sub-indexes are 1-based, e.g. Index 4 with three steps gives (4,1), (4,2) and
                // (4,3); the async calls are not awaited.
                StepList[i].SetIndexAsync(Index, i + 1);
            }
        }

        private void RefreshSubIndexes() => UpdateIndexes(this, Index);

        private void OnIndexesChanged(object sender, int index) => IndexesChanged?.Invoke(ReferencedAttachable, index);

        /// <summary>
        /// A step not in StepList yields null, which never equals CurrentStepIndex, so it never
        /// counts as current.
        /// </summary>
        internal bool IsCurrentStep(Step step) => GetStepIndex(step) == CurrentStepIndex;

        private int? GetStepIndex(Step step)
        {
            int? index = null;

            if (step != null && StepList?.Any() == true)
            {
                for (int i = 0; i < StepList.Count; i++)
                {
                    if (step == StepList[i])
                    {
                        index = i;
                        break;
                    }
                }
            }

            return index;
        }

        #endregion

        #region User Interaction

        internal async Task DoNextStepConfirmAutomaticAsync(bool isAlreadyConfirmed = false)
        {
            // CurrentStepIndex equals StepList.Count once every step is confirmed, so one more
            // confirm lands here.
            if (CurrentStepIndex >= StepList.Count)
            {
                Debug.LogError($"[{GetType().Name}] There is no Step with the given Index '{CurrentStepIndex}'!", ReferencedAttachable.gameObject);
                return;
            }

            var currentStep = StepList[CurrentStepIndex];

            // HandleManualConfirm passes true because the step has already confirmed itself.
            if (!isAlreadyConfirmed)
            {
                currentStep.ConfirmStep();
            }

            CurrentStepIndex++;
            UpdateVisibility();

            // After the last confirm all steps are disabled; UndoStep re-enables them.
            if (CurrentStepIndex == StepList.Count)
            {
                SetEnabledState(false);
                var attachable = ReferencedAttachable.gameObject;
                Debug.Log($"[{GetType().Name}] Confirmed all Modular Steps for <i>\"{attachable.name}\"</i>.", attachable);
            }

            // Completes when the step reports confirmation or has been destroyed, which Unity's
            // overloaded equality shows as null.
            await UniTask.WaitUntil(() => currentStep.IsConfirmed || currentStep == null);
        }

        private void HandleManualConfirm(object sender, Step e)
        {
            // Not awaited, since an event handler cannot await it.
            DoNextStepConfirmAutomaticAsync(true);
        }

        internal void UndoStep()
        {
            // CurrentStepIndex 0 means nothing before the current step has been confirmed.
            if (CurrentStepIndex - 1 < 0 || !HasConfirmedSteps)
            {
                Debug.LogError($"[{GetType().Name}] Can't Undo this Modular Step since this StepContainer has no confirmed Steps yet!", ReferencedAttachable.gameObject);
                return;
            }

            // After the final confirm every step was disabled; re-enabling them lets
            // UpdateVisibility show the undone one. Example: three confirmed steps with
            // CurrentStepIndex 3 become CurrentStepIndex 2 with the third step undone.
            if (StepList.Last().IsConfirmed && !StepList.Last().isActiveAndEnabled)
            {
                SetEnabledState(true);
            }

            CurrentStepIndex -= 1;
            StepList[CurrentStepIndex].Undo();
            UpdateVisibility();
        }

        #endregion

        #region Core Logic

        internal void SetEnabledState(bool newState)
        {
            foreach (Step step in StepList)
            {
                step.SetEnabledState(newState);
            }
        }

        internal void DestroyStep(Step step, bool doCompleteDestroy)
        {
            StepList.Remove(step);
            if (doCompleteDestroy)
            {
                var dataListCount = StepDataList.Count;

                // SubIndex is 1-based; a missing or out-of-range value, e.g. 0 or 4 with three
                // data entries, falls back to removing by the step's Data, and if that removes
                // nothing, to RemoveLast.
                if (step.SubIndex is null || (step.SubIndex.HasValue && (step.SubIndex.Value < 1 || step.SubIndex.Value > dataListCount)))
                {
                    StepDataList.Remove(step.Data);
                    if (StepDataList.Count == dataListCount)
                    {
                        Debug.LogWarning($"[{GetType().Name}] Could not identify Step - Removing last added Step on this Container..", step.gameObject);
                        StepDataList.RemoveLast();
                    }
                }
                else
                {
                    // Relies on StepDataList being ordered like the sub-indexes, e.g. SubIndex 2
                    // removes entry 1.
                    StepDataList.RemoveAt(step.SubIndex.Value - 1);
                }

                if (StepDataList.Count == 0)
                {
                    // A container whose last data entry is gone disposes itself.
                    Dispose();
                }
            }

            // Lowers the index only when it overshoots Count, e.g. three confirmed steps (index 3)
            // with one removed give index 2, so the container still reads as complete.
            if (CurrentStepIndex > StepList.Count)
            {
                CurrentStepIndex--;
            }

            if (StepList.Count > 0)
            {
                RefreshSubIndexes();
            }

            // The game object is destroyed last, after the lists and numbering are updated.
            GameObject.Destroy(step.gameObject);
        }

        #endregion

        #region ToolTipState

        internal void SetToolTipVisibility(ToolTipVisibilityAffectors visibilityAffectors, bool forceUpdate)
        {
            foreach (Step step in StepList)
            {
                // Skips steps already destroyed, which Unity reports as null.
                if (step != null)
                {
                    step.SetToolTipVisibility(visibilityAffectors, forceUpdate);
                }
            }
        }

        private void HandleToolTipState(object sender, ToolTipVisibilityAffectors visibilityAffectors)
        {
            // Updates from outside training are ignored; when in training the update is forced.
            if (!visibilityAffectors.IsTrainingMode)
            {
                return;
            }

            SetToolTipVisibility(visibilityAffectors, true);
        }

        #endregion

        #region Dispose

        private void ReleaseUnmanagedResources()
        {
            StepList.Clear();
            StepDataList.Clear();
            AttachmentManager.ToolTipUpdateRequested -= HandleToolTipState;
            // Because ReferencedAttachable is set to null below, a repeated call skips this
            // teardown and does not raise StepContainerDeleted again.
            if (ReferencedAttachable != null)
            {
                // Without built steps the lazy training trigger may still be subscribed and is
                // removed; otherwise generation already removed it and only the flag is reset.
                if (!_hasSteps)
                {
                    ReferencedAttachable.Attached -= GenerateTrainingStepsAsync;
                }
                else
                {
                    _hasSteps = false;
                }

                if (ReferencedAttachable.AttachableType == AttachedPartType.Screw)
                {
                    ReferencedAttachable.Attached -= Screw_Attached;
                    ReferencedAttachable.Detached -= Screw_Detached;
                }

                UnsubscribeFromEvents();
                ReferencedAttachable.AddModularStepDataToAttachableAsync(null);
                ReferencedAttachable = null;
                OnStepContainerDeletion();
            }
        }

        private async Task ClearStepsAsync()
        {
            if (StepList?.Any() != false)
            {
                // Walking backwards keeps the loop valid if a deletion removes its step from
                // StepList before returning.
                for (int i = StepList.Count - 1; i >= 0; i--)
                {
                    StepList[i].DeleteAsync(false);
                }
            }

            // Completes only once every deleted step has been taken out of StepList.
            await UniTask.WaitUntil(() => StepList.Count == 0);
            _hasSteps = false;
        }

        private void OnStepContainerDeletion() => StepContainerDeleted?.Invoke(this);

        private void OnInvalidStepDataDetection(StepData currentStepData) => InvalidStepDataDetected?.Invoke(currentStepData);

        public async void Dispose()
        {
            // Steps must be cleared before ReleaseUnmanagedResources empties StepList; in the
            // other order no step would be deleted.
            await ClearStepsAsync();
            ReleaseUnmanagedResources();
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Runs only if Dispose never reached SuppressFinalize.
        /// </summary>
        ~StepContainer() => ReleaseUnmanagedResources();

        #endregion
    }
}

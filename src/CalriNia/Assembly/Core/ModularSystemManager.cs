/*
 * Tracks the modular instruction steps of an assembly. It builds step containers on attachables
 * from saved step data, creates step objects from that data with poses corrected for alignment,
 * and keeps the live list of steps and their data. SetTrainingStepDataAsync first clears earlier
 * state through ResetAsync, then creates containers for each correct index. Steps from
 * CreateStepFromSavedDataAsync or from the admin flow reach AddNewStepAsync, which adds them to
 * the list, wires their events and attaches a tool tip. Confirmation, undo and removal are passed
 * on through the public events, and mode switches, realignment and container notifications arrive
 * through static events subscribed in the constructor.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Cysharp.Threading.Tasks;
using CalriNia.Assembly.Attachments;
using Microsoft.MixedReality.Toolkit.Utilities;
using CalriNia.Assembly.Core.Definitions;
using CalriNia.Assembly.ModularSystem.Core;
using CalriNia.Assembly.ModularSystem.Core.Definitions;
using CalriNia.Assembly.ModularSystem.StepVariants;
using CalriNia.Assembly.ToolTips;
using CalriNia.Assembly.Training.Definitions;
using CalriNia.Assembly.Utilities;
using UnityEngine;

#endregion

// ReSharper disable ConvertIfStatementToReturnStatement

namespace CalriNia.Assembly.Core
{
    /// <summary>
    /// Only code in the same assembly can construct it, since the constructor is internal. Every
    /// public query below reads the three collections kept here: containers, steps and step data.
    /// </summary>
    [Serializable]
    public class ModularSystemManager
    {
        // used after the creation of a step
        public EventHandler<Step> OnStepCreated;

        // used after a step is confirmed
        public EventHandler<Step> OnStepConfirmed;

        // any part of the logic can subscribe to this action to know when a step is removed from the system.
        public EventHandler<Step> OnStepRemoved;

        // used after a step is already confirmed and the user want to undo the action.
        public EventHandler<Step> OnStepUndo;

        // any part of the logic can subscribe to this action to know when a step is confirmed.
        public static event Action<AssemblyConfigInfo, Step> OnAnyStepConfirmed;

        // to be able to display the warning messages assigned to tool tips.
        private ToolTipManager _toolTipManager;

        /// <summary>
        /// Supplies the current attachable, looks up attachables by correct index or group ID, and
        /// holds the saved root pose used in pose conversion.
        /// </summary>
        private AttachmentManager _attachmentManager;
        /// <summary>
        /// Provides the root transform, the step prefabs and the audio source used for confirmation
        /// sounds.
        /// </summary>
        private AssemblyConfigInfo _assemblyConfigInfo;

        /// <summary>
        /// Starts with both members null, so CreateStepFromSavedDataAsync uses the plain global
        /// conversion until RefreshAlignmentOffsetData stores a real offset in training mode.
        /// </summary>
        private AlignmentData _currentPoseOffsetData;

        /// <summary>
        /// Task of the latest reset. It stays assigned after it completes, so IsResetting looks
        /// only at whether it has completed.
        /// </summary>
        private Task _resetTask;

        /// <summary>
        /// True when the data list is null or has entries; once a reset clears the list, this
        /// becomes false.
        /// </summary>
        public bool HasStepData => _stepDataList is null || _stepDataList.Any();
        public bool HasSteps => _stepList is null || _stepList.Any();
        public bool IsGeneratingSteps => ( _stepContainerList is null || _stepContainerList.Any() )
                                      && _stepContainerList.Any(container => container.IsGeneratingSteps);
        /// <summary>
        /// Compares counts only, not which entries are confirmed; for example, 3 step data entries
        /// with 2 confirmed steps gives 2 != 3, so true.
        /// </summary>
        public bool HasOpenSteps => HasSteps && _stepList.FindAll(step => step.IsConfirmed).Count != _stepDataList.Count;

        /// <summary>
        /// A set, so adding the same container twice keeps one entry; ResetStepObjectsAsync walks
        /// its enumeration order backwards with ElementAt.
        /// </summary>
        [SerializeField]
        private HashSet<StepContainer> _stepContainerList = new();

        /// <summary>
        /// Re-sorted by ReferenceIndex and then SubIndex whenever a container reports changed
        /// indexes; both HasNewer methods treat a later position in this list as newer.
        /// </summary>
        [SerializeField]
        private List<Step> _stepList = new();

        /// <summary>
        /// Builds a fresh list on each call, so changing the result does not affect the tracked
        /// steps.
        /// </summary>
        internal List<Step> ConfirmedSteps => !HasSteps ? new List<Step>() : _stepList.FindAll(step => step.IsConfirmed);

        [SerializeField]
        private List<StepData> _stepDataList = new();

        [field: SerializeField]
        public bool HidePreviousStepsInAdminMode { get; private set; }
        public Quaternion RootObjectRotation => _assemblyConfigInfo.RootObject.rotation;
        public bool IsInitialized { get; private set; }
        public bool IsTrainingMode { get; private set; }
        /// <summary>
        /// True only while a reset task exists and has not completed; a finished, faulted or
        /// cancelled reset counts as not resetting.
        /// </summary>
        public bool IsResetting =>   _resetTask is { IsCompleted: false };

        /// <summary>
        /// Cancelled when ResetAsync starts over during a running reset, then replaced by a new
        /// source for the next run.
        /// </summary>
        private CancellationTokenSource _cancellationTokenSource = new();

        internal ModularSystemManager(AttachmentManager attachmentManager,
                                      AssemblyConfigInfo assemblyConfigInfo,
                                      ToolTipManager toolTipManager,
                                      bool hidePreviousStepsInAdminMode)
        {
            _attachmentManager = attachmentManager;
            // Gives the attachment manager its back reference before any other setup happens.
            _attachmentManager.SetModularSystemManager(this);
            _assemblyConfigInfo = assemblyConfigInfo;
            _toolTipManager = toolTipManager;

            // These are static events, so the handlers hear from every container and from the app
            // manager; the container handlers check Contains before changing anything.
            AppManager.AppModeSwitched += OnAppModeSwitched;
            StepContainer.StepContainerDeleted += RemoveStepContainer;
            StepContainer.InvalidStepDataDetected += RemoveInvalidStepData;
            StepContainer.IndexesChanged += SortStepList;
            AppManager.ManualRealignment += AppManager_ManualRealignment;

            HidePreviousStepsInAdminMode = hidePreviousStepsInAdminMode;
            IsInitialized = true;
        }

        private void OnAppModeSwitched(object sender, AppMode appMode)
        {
            // Any mode other than Training clears the flag, which makes RefreshAlignmentOffsetData
            // return early.
            IsTrainingMode = appMode == AppMode.Training;
        }

        /// <summary>
        /// Registers a step with the manager. In admin mode it first puts the step into its
        /// attachable's container, creating and registering a new container when the attachable has
        /// none; in training mode it uses the container the attachable already has. Because the
        /// method is async void, callers cannot await it, so the step joins the list some time
        /// after the call returns.
        /// </summary>
        public async void AddNewStepAsync(Step newStep, bool isAdminMode = true)
        {
            // This waits without a timeout until an attachable is current. The step is added to
            // its own ManagingAttachable when it has one, otherwise to the current attachable.
            await UniTask.WaitUntil(() => _attachmentManager.CurrentAttachable != null);
            Attachable managingAttachable = newStep.ManagingAttachable != null
                                                ? newStep.ManagingAttachable
                                                : _attachmentManager.CurrentAttachable;
            
            // May be null here; only the admin branch below fills it in.
            var stepContainer = managingAttachable.InternalStepContainer;
            if (isAdminMode)
            {
                // equivalent to hiding steps from older instructions.
                if (HidePreviousStepsInAdminMode)
                    HideActiveModularSteps();

                if (stepContainer is null)
                {
                    // The new container starts out holding just this step.
                    stepContainer = new StepContainer(managingAttachable, new List<Step>() { newStep}, this);
                    managingAttachable.AddModularStepDataToAttachableAsync(stepContainer);
                    _stepContainerList.Add(stepContainer);
                }
                else
                {
                    stepContainer.AddStep(newStep);
                }

                // Lets pending continuations run once before waiting for the step to finish
                // initializing.
                await Task.Yield();
            }
            
            // This wait has no timeout, so a step that never initializes leaves the call pending
            // and is never tracked.
            await UniTask.WaitUntil(() => newStep.IsInitialized);

            // Invalid steps are dropped here, so they never enter _stepList and never get events
            // or a tool tip.
            if (newStep.IsInvalid)
            {
                Debug.LogWarning($"[{GetType().Name}] Ignoring invalid Step of Type <b>'{newStep.GetType().Name}'</b>..");
                return;
            }
            
            // The step is tracked and subscribed before OnStepCreated fires, so handlers of that
            // event already see it through CheckIfStepIsManaged.
            _stepList.Add(newStep);
            SubscribeToStepEvents(newStep);
      
            OnStepCreated?.Invoke(this, newStep);

            // used to display the warning of "this step is activated a bit early" when needed.
            var toolTip = _toolTipManager.CreateToolTip(newStep.Data.GameObjectReference,
                                                        newStep.Data.CorrectIndex,
                                                        false,
                                                        isAdminMode,
                                                        managingAttachable);

            newStep.SetToolTip(toolTip);
            toolTip.SetToolTip(true, managingAttachable.Index, stepContainer.CurrentStepIndex);

            // The label is the attachable index followed by the container's step count; for
            // example, the second step on attachable 3 logs '#3.2'.
            Debug.Log($"[{GetType().Name} - {(isAdminMode ? "Admin Mode" : "Training Mode")}] Added <i>'{newStep.Data.GetDerivedType().Name}'</i> Step with Index <b>'#{managingAttachable.Index}.{stepContainer.StepList.Count}'</b>", newStep.gameObject);
        }

        /// <summary>
        /// Returns every entry with that correct index, or an empty list when none match.
        /// </summary>
        internal List<StepData> GetStepDataByIndex(int index)
            => _stepDataList.FindAll(stepData => stepData.CorrectIndex == index);

        /// <summary>
        /// Starts a new reset and cancels one already running; the caller awaits the new reset task
        /// until it finishes.
        /// </summary>
        internal async Task ResetAsync()
        {
            // if it is already resetting, quit it and clear former data
            if(IsResetting)
            {
                // Cancelling the old token ends the previous reset's waits, and both lists are
                // cleared so the new run starts from empty data.
                _cancellationTokenSource.Cancel();
                Debug.LogWarning($"[{GetType().Name}] Was already resetting, cancelling previous Reset..");
                _stepList.Clear();
                _stepDataList.Clear();
                
            }

            // A fresh source is needed because a cancelled source cannot be reset to uncancelled.
            _cancellationTokenSource = new CancellationTokenSource();
            _resetTask = ResetStepObjectsAsync(_cancellationTokenSource.Token);
            await _resetTask;
        }

        /// <summary>
        /// Disposes the containers from last to first and waits after each until it has no
        /// unconfirmed steps. It then waits until every step has left _stepList before clearing the
        /// data list. Steps leave the list through RemoveTrackedStep when they request destruction,
        /// and the final wait depends on that.
        /// </summary>
        private async Task ResetStepObjectsAsync(CancellationToken cancellationToken)
        {
            // trigger reset
            for (int i = _stepContainerList.Count - 1; i >= 0; i--)
            {
                StepContainer stepContainer = _stepContainerList.ElementAt(i);
                stepContainer.Dispose();

                // There is no timeout; the wait ends only when the container reports no
                // unconfirmed steps or the token is cancelled.
                await UniTask.WaitUntil(() => stepContainer.HasUnconfirmedSteps == false, cancellationToken: cancellationToken);
                if (cancellationToken.IsCancellationRequested)
                {
                    return;
                }
            }

            // make sure it happens
            _stepContainerList.Clear();

            // failsafe, used if the destroy is called before the steps are actually removed from the attachment list
            if (_stepList.Count > 0)
            {
                Debug.LogError($"Failed to clear the Step List properly, trying to force clearing it..");
                for (int i = _stepList.Count - 1; i >= 0; i--)
                {
                    Step step = _stepList[i];
                    // Reading the step's name or GameObject throws when the entry no longer refers
                    // to a live object. Only such entries are removed; live entries are just
                    // logged and still hold up the wait below.
                    try
                    {
                        Debug.LogError($"The Step \"{step.name}\" could not be cleared properly on Reset, but the application is stuck waiting for it..", step.gameObject);
                    }
                    catch (Exception e)
                    {
                        Debug.LogWarning($"A step on the list was missing and was removed by force..\nError:\n{e.AggregateMessages()}");
                        _stepList.RemoveAt(i);
                    }
                }
            }

            // Waits until the step list is empty, which is when HasSteps turns false.
            await UniTask.WaitUntil(() => HasSteps == false, cancellationToken: cancellationToken);

            // Clearing the data last keeps HasStepData true for the whole reset.
            _stepDataList.Clear();
        }

        /// <summary>
        /// Refreshes each step's data from its current state, then copies the data objects out in
        /// list order.
        /// </summary>
        internal List<StepData> GetStepDataFromSteps()
        {
            foreach (Step step in _stepList)
            {
                step.UpdateData();
            }

            return _stepList.Select(step => step.Data).ToList();
        }

        /// <summary>
        /// Returns the manager's own list instance, not a copy, so callers who change it change the
        /// tracked steps. A later SortStepList replaces the instance, and an older reference then
        /// stops following updates.
        /// </summary>
        internal List<Step> GetSteps()
        {
            foreach (Step step in _stepList)
            {
                step.UpdateData();
            }

            return _stepList;
        }

        private void AppManager_ManualRealignment()
        {
            // refreshes the PoseOffsetData when the "Realign Once" action is triggered
            RefreshAlignmentOffsetData();
        }

        /// <summary>
        /// Computes the offset for global steps, in training mode only. A QR-aligned training file
        /// whose transformation is not yet applied stores the inverse transformation pose with
        /// ApplyPoseOffset true. An unaligned file whose transformation is applied stores the pose
        /// itself with false. In the other two cases both members stay null and no offset is used.
        /// </summary>
        private void RefreshAlignmentOffsetData()
        {
            if (IsTrainingMode == false) return;
            MixedRealityPose? transformationPose = null;
            bool? shouldApplyOffset = null;
            var assemblyRoot = AppManager.CurrentAssemblyData.AssemblyRoot;
            var trainingFile = AppManager.CurrentAssemblyData.ActiveTraining;

            // Returns without touching the stored offset data, so the last computed offset stays
            // in effect.
            if (assemblyRoot == null || assemblyRoot.TransformationPoseHandler == null)
            {
                Debug.LogError($"[{GetType().Name}] Could not fetch information about the Transformation Pose to apply to global Modular Steps, as there is no valid AssemblyRoot defined in the AssetBundle or the AssemblyRoot has no valid Transformation Pose saved..");
                return;
            }
            
            // does it need to apply the transformationPoseHandler or not?
            try
            {
                // Any exception while reading these flags ends the method without changing the
                // stored offset data.
                shouldApplyOffset = trainingFile.IsAlignedWithQr
                                 && !assemblyRoot.TransformationPoseHandler.IsTransformationApplied
                                        ? true
                                        : !trainingFile.IsAlignedWithQr
                                       && assemblyRoot.TransformationPoseHandler.IsTransformationApplied
                                            ? false
                                            : null;
            }
            catch (Exception e)
            {
                Debug.LogError($"[{GetType().Name}] Could not determine if the Pose Offset needs to be applied or not:\n{e.AggregateMessages()}", assemblyRoot.gameObject);
                return;
            }

            if (shouldApplyOffset is not null)
            {
                MixedRealityPose transformPose = assemblyRoot.TransformationPoseHandler.TransformationPose;
                transformationPose = ( bool ) shouldApplyOffset ? transformPose.Inverse() : transformPose;
            }

            // Replaces the stored offset as a whole, so a null result also clears any earlier
            // offset.
            _currentPoseOffsetData = new AlignmentData { TransformationPose = transformationPose, ApplyPoseOffset = shouldApplyOffset };
        }

        /// <summary>
        /// Loads training step data in order: refresh the alignment, wait for the attachment
        /// manager, reset existing steps and data, copy the list, then build containers for each
        /// correct index. The loop runs from 1 to the CorrectIndex of the last entry, so the list
        /// must be sorted ascending by CorrectIndex, and entries below 1 are never visited.
        /// </summary>
        internal async void SetTrainingStepDataAsync(List<StepData> stepDataList)
        {
            RefreshAlignmentOffsetData();

            // this needs to be handled here because in the editor everything is initialized also when there is no file saved and steps are previewed.
            await UniTask.WaitUntil(() => _attachmentManager.IsInitialized);

            // check if it not yet on the Prefetch step
            if (HasStepData || HasSteps)
            {
                var hasResetAwaiter = ResetAsync();
                await hasResetAwaiter;
            }

            // Copies the list, so later changes by the caller do not affect the stored data.
            _stepDataList = new List<StepData>(stepDataList);

            if (HasStepData == false)
                return;

            // This is a per-index structure.
            // In an ordered list of indexes check if:
            // In Position - what kind of list it is:
            //     1. a list of Attachables (single or with subIndex)
            //     2. a list of Screws (Must be a list with the same parent index and the same length of the Attachables in the attachments list)
            // Check if Have StepData - it has a reference index
            // if So - if it's a list of Attachables or if it's a list of screws
            // In Both cases - set the stepData

            for (int i = 1; i <= _stepDataList.Last().CorrectIndex; i++)
            {
                int index = i; // used for lambda
                // For example, entries with indexes 1, 1 and 3 give two entries at i = 1, none at
                // i = 2 (which is skipped) and one at i = 3.
                List<StepData> stepDataListOnIndex = _stepDataList.FindAll(stepData => stepData.CorrectIndex == index).ToList();
                if (stepDataListOnIndex.Count == 0) continue;

                // get The attachables on the given index
                Attachable parentAttachable = _attachmentManager.GetAttachableByCorrectIndex(index);
                StepContainer stepContainer;
                // A non-screw attachable gets one new container holding all step data for this
                // index, and any container it had is disposed first.
                if (parentAttachable.AttachableType != AttachedPartType.Screw)
                {
                    parentAttachable.InternalStepContainer?.Dispose();
                    
                    // create new StepContainer
                    stepContainer = new StepContainer(index, parentAttachable, stepDataListOnIndex, this);
                    
                    // add the modular steps to the attachables
                    parentAttachable.AddModularStepDataToAttachableAsync(stepContainer);
                    // add container to list
                    _stepContainerList.Add(stepContainer);

                }
                else if (parentAttachable.AttachableType == AttachedPartType.Screw)
                {
                    // Every attachable that shares the screw's GroupID gets its own container,
                    // built without step data. This happens only while the attachable at this
                    // index has no container, so a repeated index in the same group adds nothing.
                    List<Attachable> attachablesByIdentifier = _attachmentManager.GetAttachablesByIdentifier(parentAttachable.GroupID);
                    // screw with just one step data
                    if (parentAttachable.InternalStepContainer == null)
                    {
                        foreach (Attachable attachable in attachablesByIdentifier)
                        {
                            stepContainer = new StepContainer(attachable, this);
                            attachable.AddModularStepDataToAttachableAsync(stepContainer);
                            _stepContainerList.Add(stepContainer);
                        }
                    }
                }
            }
        }

        internal bool HasStepDataForIndex(int index)
            => HasStepData && _stepDataList.FindAll(x => x.CorrectIndex == index).Any();

        // uses the properties of the saved instructional data to setup a new step.
        internal async Task<Step> CreateStepFromSavedDataAsync(StepData savedDataItem, Attachable managingAttachable)
        {
            MixedRealityPose pose;
            switch (savedDataItem.PoseData.WorldOrientation)
            {
                // With a known offset, the saved position is first taken out of the transformation
                // pose's space and then placed relative to the current root. The rotation removes
                // the saved root rotation combined with the transformation rotation, then applies
                // the current root rotation.
                case WorldOrientation.Global when (_currentPoseOffsetData.ApplyPoseOffset is not null) &&
                                                   (_currentPoseOffsetData.TransformationPose is not null):
                {
                    // for model
                    Vector3 invertedPosition = _currentPoseOffsetData.TransformationPose.Value.InverseTransformPoint(savedDataItem.PoseData.Pose.Position);
                    Quaternion invertedRotation =
                        _assemblyConfigInfo.RootObject.rotation
                      * Quaternion.Inverse(_attachmentManager.SavedRootObjectPose.Rotation
                                         * _currentPoseOffsetData.TransformationPose.Value.Rotation);
                    
                    // for Root object
                    pose = new(_assemblyConfigInfo.RootObject.TransformPoint(invertedPosition),
                        invertedRotation * savedDataItem.PoseData.Pose.Rotation);
                    break;
                }
                // if the stepData comes from an individual step
                case WorldOrientation.Global:
                {
                    // Without an offset, the saved position is read as relative to the root, and
                    // the rotation is corrected by the difference between the current and the
                    // saved root rotation. For example, if the root has not turned since saving,
                    // that factor is identity and the saved rotation is used as it is.
                    pose = new(_assemblyConfigInfo.RootObject.TransformPoint(savedDataItem.PoseData.Pose.Position),
                        _assemblyConfigInfo.RootObject.rotation
                      * Quaternion.Inverse(_attachmentManager.SavedRootObjectPose.Rotation)
                      * savedDataItem.PoseData.Pose.Rotation);
                    break;
                }
                case WorldOrientation.Local:
                    // Local poses are used exactly as stored.
                    pose = savedDataItem.PoseData.Pose;
                    break;

                default:
                    // Any orientation other than Global or Local throws before a step is
                    // instantiated.
                    throw new ArgumentOutOfRangeException();
            }

            Step step = null;
            
            // to avoid the title to be shown in binning ship
            float stepYPosition = -500;

            // Each case instantiates its prefab at a height of -500, sets the managing attachable
            // before Init, and registers the step with AddNewStepAsync(step, false), the training
            // path that does not create or add to containers.
            switch (savedDataItem)
            {
                #region ModularSystemDefinitions

                case SnapSpotData snapSpotData:
                    step = UnityEngine.Object.Instantiate(_assemblyConfigInfo.SnapSpotPrefab, Vector3.zero.SetY(stepYPosition), Quaternion.identity).GetComponent<Step>();
                    step.ManagingAttachable = managingAttachable;
                    step.Init(snapSpotData, snapSpotData.CorrectIndex);
                    step.LoadSavedPoseAsync(pose.Position, pose.Rotation);
                    AddNewStepAsync(step, false);

                    break;

                case VisualCheckData visualCheckData:
                    step = UnityEngine.Object.Instantiate(_assemblyConfigInfo.VisualCheckPrefab, Vector3.zero.SetY(stepYPosition), Quaternion.identity).GetComponent<Step>();

                    visualCheckData.GameObjectReference = step.gameObject;
                    step.ManagingAttachable = managingAttachable;
                    // check if there is Step Specific Data and load it if there is
                    if (string.IsNullOrEmpty(visualCheckData.TextToBeShown) == false)
                    {
                        var visualCheck = ( VisualCheck ) step;
                        MessageType messageType = visualCheckData.MessageTypeToDisplay ?? MessageType.Info;
                        visualCheck.Init(visualCheckData, visualCheckData.CorrectIndex, visualCheckData.TextToBeShown, messageType);
                    }
                    else
                    {
                        step.Init(visualCheckData, visualCheckData.CorrectIndex);
                    }

                    step.LoadSavedPoseAsync(pose.Position, pose.Rotation);
                    AddNewStepAsync(step, false);

                    break;

                case ScanSpotData scanSpotData:
                    step = UnityEngine.Object.Instantiate(_assemblyConfigInfo.ScanSpotPrefab, Vector3.zero.SetY(stepYPosition), Quaternion.identity).GetComponent<Step>();

                    scanSpotData.GameObjectReference = step.gameObject;
                    step.ManagingAttachable = managingAttachable;
                    step.Init(scanSpotData, scanSpotData.CorrectIndex);
                    step.LoadSavedPoseAsync(pose.Position, pose.Rotation);
                    AddNewStepAsync(step, false);

                    break;

                case WipeAreaData wipeAreaData:
                    step = UnityEngine.Object.Instantiate(_assemblyConfigInfo.WipeAreaPrefab, Vector3.zero.SetY(stepYPosition), Quaternion.identity).GetComponent<Step>();

                    wipeAreaData.GameObjectReference = step.gameObject;
                    step.ManagingAttachable = managingAttachable;
                    step.Init(wipeAreaData, wipeAreaData.CorrectIndex);
                    step.LoadSavedPoseAsync(pose.Position, pose.Rotation);
                    // Wipe areas also restore their saved scale after the pose load call.
                    step.transform.localScale = wipeAreaData.LocalScale;
                    AddNewStepAsync(step, false);

                    break;

                case MediaInfoData mediaInfoData:
                    step = UnityEngine.Object.Instantiate(_assemblyConfigInfo.MediaInfoPrefab, Vector3.zero.SetY(stepYPosition), Quaternion.identity).GetComponent<MediaInfo>();

                    mediaInfoData.GameObjectReference = step.gameObject;
                    step.ManagingAttachable = managingAttachable;
                    step.Init(mediaInfoData, mediaInfoData.CorrectIndex);
                    step.LoadSavedPoseAsync(pose.Position, pose.Rotation);
                    AddNewStepAsync(step, false);

                    break;

                case KinematicInteractionData kinematicInteractionData:
                    step = UnityEngine.Object.Instantiate(_assemblyConfigInfo.KinematicInteractionPrefab, Vector3.zero.SetY(stepYPosition), Quaternion.identity).GetComponent<KinematicInteraction>();

                    kinematicInteractionData.GameObjectReference = step.gameObject;
                    step.ManagingAttachable = managingAttachable;
                    step.Init(kinematicInteractionData, kinematicInteractionData.CorrectIndex);
                    AddNewStepAsync(step, false);

                    break;
                    #endregion ModularSystemDefinitions
                default:
                    // The step stays null here, and the method returns null.
                    Debug.LogWarning($"[{GetType().Name}] The Type \"{savedDataItem}\" is not supported!");
                    break;
            }

            await Task.Yield();
            return step;
        }

        /// <summary>
        /// Wires the step's events to the manager. Confirmation and undo are forwarded to
        /// OnStepConfirmed and OnStepUndo; confirmation also raises the static OnAnyStepConfirmed
        /// and plays the confirmation sound; a destruction request removes the step.
        /// </summary>
        private void SubscribeToStepEvents(Step step)
        {
            // OnStepConfirmed is a delegate field, so this adds the handlers it holds at this
            // moment. Handlers added to it later do not reach steps subscribed earlier, and a null
            // field adds nothing.
            step.OnConfirmed += OnStepConfirmed;
            step.OnUndo += OnStepUndo;
            //Invoke Step Confirmation Event
            step.OnConfirmed += (_, confirmedStep) => { OnAnyStepConfirmed?.Invoke(_assemblyConfigInfo, confirmedStep); };

            step.OnConfirmed += HandleStepConfirmation;
            step.OnDestructionRequested += RemoveTrackedStep;
        }

        internal bool CheckIfStepIsManaged(Step step)
        {
            // Compares references against the tracked list, so steps dropped as invalid or already
            // removed give false.
            return _stepList.Contains(step);
        }

        private void HandleStepConfirmation(object sender, Step step)
        {
            // A clip that is not set only logs a warning; the other confirmation handlers still
            // run.
            if (step.ConfirmationSound == null)
            {
                Debug.LogWarning($"There is no Audio Clip defined for this <b>\"{step.Data.GetDerivedType().Name}\"</b> Step..", step.gameObject);
                return;
            }

            _assemblyConfigInfo.AudioSource.PlayOneShot(step.ConfirmationSound);
        }

        private void UnsubscribeFromStepEvents(Step step)
        {
            // Removes the current values of the forwarding fields; if those fields changed since
            // subscribing, the delegates added earlier stay attached.
            step.OnConfirmed -= OnStepConfirmed;
            step.OnUndo -= OnStepUndo;
            step.OnConfirmed -= HandleStepConfirmation;
            step.OnDestructionRequested -= RemoveTrackedStep;
        }

        /// <summary>
        /// Runs on a step's destruction request: untracks and unsubscribes the step, then raises
        /// OnStepRemoved. Unknown or repeated steps are ignored, so the event fires at most once
        /// for each tracked step.
        /// </summary>
        internal void RemoveTrackedStep(object sender, Step step)
        {
            if (step != null && _stepList.Contains(step))
            {
                _stepList.Remove(step);
                UnsubscribeFromStepEvents(step);

                OnStepRemoved?.Invoke(this, step);
            }
        }

        /// <summary>
        /// Any container can raise this through a static event, but only entries in this manager's
        /// list are removed, which lowers the count HasOpenSteps compares against.
        /// </summary>
        internal void RemoveInvalidStepData(StepData stepData)
        {
            if (stepData is not null && _stepDataList.Contains(stepData))
            {
                _stepDataList.Remove(stepData);
            }
        }
        /// <summary>
        /// Ignored while a reset runs; the reset loop indexes into the set itself and clears it at
        /// the end.
        /// </summary>
        private void RemoveStepContainer(StepContainer stepContainer)
        {
            if(IsResetting)
                return;
        
            if (_stepContainerList.Contains(stepContainer))
            {
                _stepContainerList.Remove(stepContainer);
            }
        }

        // checks if a step of the same type and a higher index than the provided one exists in the tracked list.
        public bool HasNewerStepOfType<T>(T stepToCheck, out T newerStep) where T : Step
        {
            int? stepToCheckIndex = null;
            newerStep = null;

            for (int i = 0; i < _stepList.Count; i++)
            {
                Step s = _stepList[i];
                if (stepToCheck == s)
                {
                    // The type check below cannot pass at this same i, because it needs i to be
                    // greater than the recorded index.
                    stepToCheckIndex = i;
                }

                if (stepToCheckIndex != null
                 && stepToCheck.GetType() == s.GetType()
                 && i > stepToCheckIndex)
                {
                    newerStep = ( T ) s;
                    return true;
                }
            }

            return false;
        }

        private void SortStepList(Attachable attachable, int index)
        {
            if (_stepList is null || _stepList.Any() == false) return;

            // OrderBy is stable, so steps with equal ReferenceIndex and SubIndex keep their
            // previous order; the result is a new list instance.
            _stepList = _stepList
                       .OrderBy(step => step.ReferenceIndex)
                       .ThenBy(step => step.SubIndex)
                       .ToList();
        }

        // checks if a kinematic interaction with the same target and a higher index than the provided one exists in the tracked list.
        public bool HasNewerKinematicInteraction(KinematicInteraction stepToCheck, out KinematicInteraction newerStep)
        {
            int? stepToCheckIndex = null;
            newerStep = null;

            for (int i = 0; i < _stepList.Count; i++)
            {
                Step s = _stepList[i];
                if (stepToCheck == s)
                {
                    stepToCheckIndex = i;
                }

                if (stepToCheckIndex != null
                 && s.GetType() == typeof(KinematicInteraction)
                 && s is KinematicInteraction kinematicInteraction
                 && kinematicInteraction.KinematicTargetGuid != Guid.Empty
                 && kinematicInteraction.KinematicTargetGuid == stepToCheck.KinematicTargetGuid
                 && i > stepToCheckIndex)
                {
                    newerStep = kinematicInteraction;
                    return true;
                }
            }

            return false;
        }

        private void HideActiveModularSteps()
        {
            SetVisualStepStates(false);
        }

        private void ShowActiveModularSteps()
        {
            SetVisualStepStates(true);
        }

        /// <summary>
        /// Toggles the GameObject of every step in every tracked container; steps that are in no
        /// container are not touched.
        /// </summary>
        private void SetVisualStepStates(bool newState)
        {
            foreach (StepContainer stepsOnModel in _stepContainerList)
            {
                foreach (Step step in stepsOnModel.StepList)
                {
                    step.gameObject.SetActive(newState);
                }
            }
        }

        /// <summary>
        /// Both members null means no offset. When ApplyPoseOffset is set, TransformationPose holds
        /// the pose to use, which is inverted when the flag is true.
        /// </summary>
        private struct AlignmentData
        {
            public MixedRealityPose? TransformationPose;
            public bool? ApplyPoseOffset;
        }
    }
}

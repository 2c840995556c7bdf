/*
 * Runs one step of a modular assembly sequence that asks for a state change on a kinematic object,
 * in two modes. Outside training mode, Init makes every kinematic object interactive and listens
 * to the static KinematicStateToggled event until the timeout. The first object toggled becomes
 * the step's target; its state is stored in KinematicInteractionData, and the step and its hint
 * tooltip move to that object. In training mode, Init finds the object by its saved Guid and
 * subscribes to its handler's Interacted event, which confirms the step while it is current. Undo,
 * ConfirmStep, DeleteAsync and UpdateData then work from the stored target and previous pose
 * indices.
 */
using System.Threading.Tasks;
using Cysharp.Threading.Tasks;
using CalriNia.Assembly.Core;
using CalriNia.Assembly.Core.Definitions;
using CalriNia.Assembly.ModularSystem.KinematicObjects;
using CalriNia.Assembly.ToolTips;
using CalriNia.Assembly.Utilities;
using CalriNia.VeldeLin.Core.Application;
using CalriNia.VeldeLin.Core.Services;
using CalriNia.VeldeLin.Utilities.ComponentUtils;
using Microsoft.MixedReality.Toolkit.Utilities;
using Microsoft.MixedReality.Toolkit.UI;
using System;
using System.Collections.Generic;
using CalriNia.Assembly.ModularSystem.Core;
using CalriNia.Assembly.ModularSystem.Core.Definitions;
using CalriNia.VeldeLin.Definitions.NotificationService;
using CalriNia.ARES.Systems.Notifications;
using UnityEngine;

namespace CalriNia.Assembly.ModularSystem.StepVariants
{
    public class KinematicInteraction : Step
    {
        /// <summary>
        /// Init replaces this with a new instance that combines the base StepData with the captured
        /// or loaded kinematic state.
        /// </summary>
        [field: SerializeField] public KinematicInteractionData KinematicInteractionData { get; private set; } = new KinematicInteractionData();
        
        /// <summary>
        /// SetToolTip waits until this is non-null, so tooltips attach only after Init has found
        /// the kinematic object in either mode.
        /// </summary>
        public GameObject ToolTipTarget;

        /// <summary>
        /// Returns Guid.Empty until a kinematic object has been captured or resolved.
        /// </summary>
        public Guid KinematicTargetGuid => _kinematicObject ? _kinematicObject.UniqueID : Guid.Empty;

        /// <summary>
        /// False when the step has no managing attachable, which blocks SetEnabledState and
        /// interaction confirmation.
        /// </summary>
        public bool IsCurrentStep => ManagingAttachable != null && ManagingAttachable.InternalStepContainer.IsCurrentStep(this);

        private KinematicObject _kinematicObject;
        private KinematicInteractionHandler _kinematicInteractionHandler;
        /// <summary>
        /// Init sets this before waiting and polls it. The KinematicStateToggled handler or the
        /// timeout path clears it.
        /// </summary>
        private bool _isWaitingForKinematicInteraction;

        [SerializeField]
        [Header("Notifications (Project References)")]
        private ARESAcknowledgementNotificationContainer _guidNotValidNotification;

        [SerializeField] 
        private ARESAcknowledgementNotificationContainer _noObjectWithGuidNotification;

        [SerializeField]
        private ARESAcknowledgementNotificationContainer _kinematicDependencyDeletionNotification;
        
        /// <summary>
        /// Passed as the second argument to Extensions.WaitUntil. If the flag is still set when the
        /// wait returns, Init treats it as a timeout.
        /// </summary>
        [SerializeField] private float _timeoutDelay = 15f;
        
        private ICalriNiaNotificationService _notificationService;
        
        [Space]
        [SerializeField] private ToolTip _interactionHintToolTip;
        
        /// <summary>
        /// Pose index that Undo restores, and the reference frame UpdateData uses. When null, Undo
        /// leaves the pose alone and UpdateData keeps the plain local position.
        /// </summary>
        [SerializeField] private int? _previousKinematicState;

        private ModularSystemManager _modularSystemManager;

        /// <summary>
        /// This is async void, so callers continue before it finishes. IsInitialized becomes true
        /// only at the end of a successful path or inside ForceDeleteAsync.
        /// </summary>
        public override async void Init(StepData data, int correctIndex)
        {
            _modularSystemManager = AppManager.CurrentAssemblyData.ModularSystemManager;
            _notificationService = CalnoDex.GetService<ICalriNiaNotificationService>();

            if (!_isInTrainingMode)
            {
                _interactionHintToolTip.ShowConnector = false;
                
                _isWaitingForKinematicInteraction = true;
                Singleton<AppManager>.Instance.ShowToastAsync($"Interact with a Kinematic Object to define the Shall-Position", null, 4.5f);

                SetAllInteractivityStates(true);

                List<KinematicObject> kinematicObjects = AppManager.CurrentAssemblyData.AssemblyConfigInfo.KinematicObjects;
                SortedDictionary<Guid, bool> oldStates = new SortedDictionary<Guid, bool>();
                foreach (KinematicObject kinematicObject in kinematicObjects)
                {
                    if (kinematicObject.TryGetComponent(out KinematicInteractionHandler interactionHandler))
                    {
                        oldStates[kinematicObject.UniqueID] = interactionHandler.IsAwaitingAction;
                        interactionHandler.SetInteractivityState(true);
                    }
                }

                // Subscribed only for the duration of the wait and removed right after it,
                // whatever the outcome.
                KinematicObject.KinematicStateToggled += KinematicObject_KinematicStateToggled;

                // Resumes when a toggle clears the flag, when the step starts being deleted, or
                // when _timeoutDelay runs out.
                await Extensions.WaitUntil(() => !_isWaitingForKinematicInteraction || IsBeingDeleted, _timeoutDelay);

                SetAllInteractivityStates(false);
                KinematicObject.KinematicStateToggled -= KinematicObject_KinematicStateToggled;

                // TIMEOUT
                if (_isWaitingForKinematicInteraction || IsBeingDeleted)
                {
                    // A deletion during the wait returns without showing the timeout toast and
                    // without calling DeleteAsync again.
                    if (IsBeingDeleted)
                    {
                        Debug.LogWarning("<i>The Kinematic Object Interaction was deleted..</i>");
                        return;
                    }
                    
                    string text = "The Kinematic Object definition timed out!";
                    Singleton<AppManager>.Instance.ShowToastAsync(text, null, 3f);
                    Debug.LogWarning(text, gameObject);

                    // The flag is cleared and a frame is yielded before a forced delete. Because
                    // no object was captured, DeleteAsync skips the pose recovery.
                    _isWaitingForKinematicInteraction = false;
                    await Task.Yield();
                    DeleteAsync(true);
                    return;
                }
                
                ToolTipTarget = _kinematicObject.gameObject;

                // The tooltip content's world position is saved before the step is re-parented and
                // moved onto the object, then restored, so the content stays where the user saw
                // it.
                var contentPosition = _interactionHintToolTip.ContentParentTransform.position;
                transform.SetParent(_kinematicObject.transform.parent.transform, true);
                transform.SetPositionAndRotation(_kinematicObject.transform.position, Quaternion.identity);
                _interactionHintToolTip.ContentParentTransform.position = contentPosition;
                _interactionHintToolTip.GetComponent<ToolTipConnector>().Target = _kinematicObject.gameObject;
                _interactionHintToolTip.ShowConnector = true;
                

                // PreviousPoseIndex is stored as the step's previous state, the index UpdateData
                // uses as its reference frame.
                _previousKinematicState = _kinematicObject.PreviousPoseIndex;
                

                // ReSharper disable once PossibleNullReferenceException
                base.Init(data, correctIndex);
                Data.GameObjectReference = ToolTipTarget;
                // This rebuilds the state from the captured object, replacing the
                // KinematicStateData assigned in the toggle handler.
                KinematicInteractionData = new KinematicInteractionData(data, new KinematicStateData(_kinematicObject));
                Data = KinematicInteractionData;

                _kinematicObject.UpdateSerializedPoseIndex();
            }
            else // SecondStage Initialization (in Training Mode)
            {
                // ReSharper disable once PossibleNullReferenceException
                base.Init(data, correctIndex);

                // The cast throws InvalidCastException when the loaded data is not a
                // KinematicInteractionData.
                KinematicInteractionData = new KinematicInteractionData(data,
                    ((KinematicInteractionData)data).KinematicStateData);
                // Data keeps the loaded object itself. KinematicInteractionData is a new object
                // that shares its KinematicStateData and PoseData references.
                Data = data;

                if (Guid.TryParse(KinematicInteractionData.KinematicStateData.Guid, out Guid parsedGuid))
                {
                    if (IdentifiableBehaviour.TryGetIdentifiableByGuid(parsedGuid, out _kinematicObject))
                    {
                        // Only a warning: training initialization still continues when the object
                        // already has the target state.
                        if (_kinematicObject.CurrentPoseIndex == KinematicInteractionData.KinematicStateData.TargetState)
                        {
                            Debug.LogWarning($"The Kinematic Object already has the required Target state <b>'{KinematicInteractionData.KinematicStateData.TargetState}'</b>..:\n" + _kinematicObject.name,
                                _kinematicObject.gameObject);
                        }

                        await TrainingModeInitializationAsync();
                    }
                    else
                    {
                        Debug.LogError($"There is no Kinematic Object in the scene matching the saved Guid <i>'{KinematicInteractionData.KinematicStateData.Guid}'</i>! Deleting this Step now..", gameObject);
                        // ForceDeleteAsync sets IsInitialized itself, so returning here and
                        // skipping the assignment below is consistent.
                        await ForceDeleteAsync(_noObjectWithGuidNotification);
                        return;
                    }
                }
                else
                {
                    Debug.LogError($"The saved Guid is not valid! Deleting this Step now..", gameObject);
                    await ForceDeleteAsync(_guidNotValidNotification);
                    return;
                }
            }

            IsInitialized = true;
        }

        /// <summary>
        /// The transform setup and handler subscription run only while uninitialized, while the
        /// hint text is reapplied on every call.
        /// </summary>
        private async Task TrainingModeInitializationAsync()
        {
            if (!IsInitialized)
            {
                // Three frames pass before the object's parent transform and poses are read.
                await UniTask.DelayFrame(3);
                transform.SetParent(_kinematicObject.transform.parent, true);
                
                // Picks the opposite pose to place the step at: a target of 1 gives 0, and any
                // other target, for example 0 or 2, gives 1.
                int kinematicShallTargetStateIndex = KinematicInteractionData.KinematicStateData.TargetState == 1 ? 0 : 1;

                if (_kinematicObject.TryGetPoseByStateIndex(kinematicShallTargetStateIndex, out var mixedRealityPose))
                {
                    // The pose is applied in the parent's local space, then the step is
                    // re-parented to the object keeping its world transform, so it moves with the
                    // object.
                    transform.SetLocalPositionAndRotation(mixedRealityPose.Position, mixedRealityPose.Rotation);
                    transform.SetParent(_kinematicObject.transform, true);
                }

                // Restores the tooltip content from the PoseData that UpdateData stored.
                MixedRealityPose pose = KinematicInteractionData.PoseData.Pose;
                _interactionHintToolTip.ContentParentTransform.SetLocalPositionAndRotation(pose.Position, pose.Rotation);

                _interactionHintToolTip.GetComponent<ToolTipConnector>().Target = _kinematicObject.gameObject;

                // An object loaded without a handler gets one added and initialized here, so the
                // Interacted subscription below always has a target.
                if (!_kinematicObject.TryGetComponent(out _kinematicInteractionHandler))
                {
                    Debug.LogWarning("Kinematic Object had no Interaction Handler yet..", gameObject);
                    _kinematicInteractionHandler = _kinematicObject.EnsureComponent<KinematicInteractionHandler>();
                    _kinematicInteractionHandler.Initialize();
                }

                // Unsubscribed in OnDestroy.
                _kinematicInteractionHandler.Interacted += KinematicInteractionHandler_Interacted;

                ToolTipTarget = _kinematicObject.gameObject;
                Data.GameObjectReference = ToolTipTarget;
            }

            _interactionHintToolTip.ToolTipText = KinematicInteractionData.TextToBeShown;
        }

        /// <summary>
        /// Null entries and objects without a KinematicInteractionHandler are skipped.
        /// </summary>
        private static void SetAllInteractivityStates(bool doEnable)
        {
            foreach (KinematicObject kinematicObject in AppManager.CurrentAssemblyData.AssemblyConfigInfo.KinematicObjects)
            {
                if (kinematicObject != null && kinematicObject.TryGetComponent(out KinematicInteractionHandler interactionHandler))
                {
                    interactionHandler.SetInteractivityState(doEnable);
                }
            }
        }

        private void OnDisable()
        {
            // In training mode, a handler still awaiting action is switched off when this step is
            // disabled.
            if (AppManager.CurrentAppMode == AppMode.Training && _kinematicInteractionHandler != null && _kinematicInteractionHandler.IsAwaitingAction)
            {
                EnableInteractivityAsync(false);
            }
        }

        /// <summary>
        /// Interactivity follows the enabled state only for the current step in training mode with
        /// a handler present. The base state is always updated.
        /// </summary>
        internal override void SetEnabledState(bool newState)
        {
            if (IsCurrentStep && AppManager.CurrentAppMode == AppMode.Training && _kinematicInteractionHandler != null)
            {
                if (newState == true)
                {
                    // Enabling records the present pose index, so a later Undo returns the object
                    // to the pose it had when the step became active.
                    _previousKinematicState = _kinematicObject.CurrentPoseIndex;
                }
                EnableInteractivityAsync(newState);
            }

            base.SetEnabledState(newState);
        }

        /// <summary>
        /// This is async void and applies the state one frame later, so SetEnabledState and
        /// OnDisable return first.
        /// </summary>
        private async void EnableInteractivityAsync(bool newState)
        {
            await Task.Yield();

            _kinematicInteractionHandler.SetInteractivityState(newState);
        }

        private void OnDestroy()
        {
            if (_kinematicInteractionHandler != null)
            {
                _kinematicInteractionHandler.Interacted -= KinematicInteractionHandler_Interacted;
            }
            
            if (_interactionHintToolTip != null)
            {
                // The tooltip is destroyed when there is no object or when it is not parented to
                // the object's transform; otherwise it is left in place.
                if (_kinematicObject == null || (_kinematicObject.transform != null && _interactionHintToolTip.transform.parent != _kinematicObject.transform))
                {
                    UnityEngine.Object.Destroy(_interactionHintToolTip.gameObject);
                }
            }
        }

        /// <summary>
        /// Clears the object reference and marks the step initialized first. It then shows the
        /// notification, yields one frame and deletes with forced set, which skips the dependency
        /// dialog.
        /// </summary>
        private async Task ForceDeleteAsync(ICalriNiaNotificationContainer notificationContainer)
        {
            Data.GameObjectReference = null;
            IsInitialized = true;
            
            _notificationService.CreateNotification(notificationContainer);
            await Task.Yield();
            
            DeleteAsync(true);
        }

        #region Event-Callbacks

        /// <summary>
        /// The event is static, so any kinematic object toggled during the wait becomes this step's
        /// target. A later toggle before unsubscription overwrites the earlier one.
        /// </summary>
        private void KinematicObject_KinematicStateToggled(object sender, KinematicObject kinematicObject)
        {
            _isWaitingForKinematicInteraction = false;
            _kinematicObject = kinematicObject;
            
            KinematicInteractionData.KinematicStateData = new KinematicStateData(_kinematicObject);
        }

        private void KinematicInteractionHandler_Interacted()
        {
            // Ignored unless this step is current, in training mode and fully initialized.
            if (IsCurrentStep && _isInTrainingMode && IsInitialized)
            {
                CheckStepConfirmationAsync(_kinematicObject);
            }
        }

        private async void CheckStepConfirmationAsync(KinematicObject kinematicObject)
        {
            if (_kinematicObject.UniqueID == kinematicObject.UniqueID)
            {
                // Three frames pass between the interaction and the confirmation.
                await UniTask.DelayFrame(3);
                ConfirmStepViaInteraction();
            }
        }

        #endregion
        
        /// <summary>
        /// In training mode, the recorded previous pose is awaited before base.Undo, but only when
        /// it is set and differs from the current index.
        /// </summary>
        public async override void Undo()
        {
            if (_isInTrainingMode)
            {
                if (_kinematicObject.CurrentPoseIndex != _previousKinematicState && _previousKinematicState != null)
                {
                    await _kinematicObject.SetPoseByCurrentIndexAsync(_previousKinematicState.Value);
                }
            }
            
            base.Undo();
        }

        public async override void ConfirmStep()
        {
            int targetState = KinematicInteractionData.KinematicStateData.TargetState;
            // Interaction is switched off before the pose change, so the user cannot toggle the
            // object again during confirmation.
            _kinematicInteractionHandler.SetInteractivityState(false);
            
            await Task.Yield();
            if (_kinematicObject.CurrentPoseIndex != targetState)
            {
                // The pose change is started but not awaited; the three-frame delay below is the
                // only wait before base.ConfirmStep.
                _ = _kinematicObject.SetPoseByCurrentIndexAsync(targetState);
            }
            
            await UniTask.DelayFrame(3);
            base.ConfirmStep();
        }

        internal override async void SetToolTip(ToolTipHandler toolTipHandler)
        {
            // Waits until Init has found the object and set ToolTipTarget.
            await UniTask.WaitUntil(() => ToolTipTarget != null);
            
            base.SetToolTip(toolTipHandler);
            await Task.Yield();
            // The handler is re-parented to the step, keeping its world transform, so the tooltip
            // follows the step.
            toolTipHandler.transform.SetParent(transform, true);
            toolTipHandler.ToolTipConnector.Target = ToolTipTarget;
            SetToolTipStateAsync(true);
        }

        /// <summary>
        /// Outside training mode, an unforced delete of a step with a newer kinematic interaction
        /// only opens the dependency dialog. Otherwise, outside training mode with no newer
        /// interaction, the object's changed pose is rolled back before the base deletion. A forced
        /// delete with a newer interaction skips that rollback.
        /// </summary>
        public override void DeleteAsync(bool forced = false)
        {
            // The out value is the newer interaction step, which the dependency dialog deletes
            // too.
            bool isDependency = _modularSystemManager.HasNewerKinematicInteraction(this, out var kinematicInteraction);
            
            if (!forced && !_isInTrainingMode && isDependency)
            {
                DependencyDeletionDialog(kinematicInteraction);
                return;
            }

            if (!_isInTrainingMode && _kinematicObject != null && !isDependency)
            {
                if (_kinematicObject.PreviousPoseIndex != _kinematicObject.CurrentPoseIndex)
                {
                    Debug.Log($"Recovering previous Pose on the Kinematic Object <i>\"{_kinematicObject.name}\"</i>..", _kinematicObject.gameObject);
                    // The rollback is started without awaiting; the serialized index is updated
                    // immediately after.
                    _kinematicObject.SetPoseByCurrentIndexAsync(_kinematicObject.PreviousPoseIndex);
                    _kinematicObject.UpdateSerializedPoseIndex();
                }
            }
            
            base.DeleteAsync(forced);
        }

        private void DependencyDeletionDialog(KinematicInteraction dependentKinematicStep)
        {
            _notificationService.CreateNotification(_kinematicDependencyDeletionNotification);
            
            // The button callback deletes this step and the newer dependent step together.
            _kinematicDependencyDeletionNotification.AssignCallbacksToButtons(() => DeleteDependencyObject(dependentKinematicStep));
            ResetButtonsAsync();
        }

        private void DeleteDependencyObject(KinematicInteraction dependentKinematicStep)
        {
            // Clearing the callbacks first keeps a second button press from deleting again.
            _kinematicDependencyDeletionNotification.AssignCallbacksToButtons(null);
            DeleteStep();
            // Forced, so the dependent step's own override skips its dialog but can still roll
            // back its pose when nothing newer depends on it.
            dependentKinematicStep.DeleteAsync(true);
        }

        private void DeleteStep()
        {
            // Calls the base implementation directly, bypassing this class's dependency check and
            // pose rollback.
            base.DeleteAsync(true);
        }

        internal override void UpdateData()
        {
            // The default is the content's local position, used when there is no previous state or
            // no pose for it.
            Vector3 position = _interactionHintToolTip.ContentParentTransform.localPosition;
            
            if (_previousKinematicState != null && _kinematicObject.TryGetPoseByStateIndex(_previousKinematicState.Value, out MixedRealityPose previousPose))
            {
                var parentTransform = _kinematicObject.transform.parent;
                // The frame is the parent's world position and rotation combined with the previous
                // pose, scale ignored. The content's world position is then expressed in that
                // frame through the inverse matrix.
                var parentTRS = Matrix4x4.TRS(parentTransform.position, parentTransform.rotation, Vector3.one);

                var previousPoseTRS = Matrix4x4.TRS(previousPose.Position, previousPose.Rotation, Vector3.one);
                
                var combinedTRS = parentTRS * previousPoseTRS;
                
                position = combinedTRS.inverse.MultiplyPoint3x4(_interactionHintToolTip.ContentParentTransform.position);
            }
            
            // Only position is stored; rotation is always identity and the orientation is marked
            // Local.
            MixedRealityPose pose = new MixedRealityPose(position, Quaternion.identity);
            Data.PoseData = new PoseData(pose, WorldOrientation.Local);
        }
    }
}

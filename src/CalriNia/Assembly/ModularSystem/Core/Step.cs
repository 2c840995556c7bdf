/*
 * Base behaviour for a placeable step object. It holds a StepData, shows its order number through
 * a tooltip handler, and raises events when it is confirmed, undone or asks to be destroyed. In
 * training mode a confirm button leads into ConfirmStepViaInteraction; otherwise a delete button
 * leads into DeleteAsync, which removes the tooltip and then raises OnDestructionRequested for the
 * owner to act on. Subclasses set IsInitialized, and LoadSavedPoseAsync and the tooltip methods
 * wait for it. Poses are placed by SetSpawnPoseAsync or LoadSavedPoseAsync and written back by
 * UpdateData: as an offset local to the attachable for pre-assembled or virtual attachables, and
 * as a world pose otherwise.
 */
using System;
using Microsoft.MixedReality.Toolkit.UI;
using UnityEngine;
using UnityEngine.Events;
using System.Threading.Tasks;
using CalriNia.Assembly.Attachments;
using CalriNia.Assembly.Core;
using CalriNia.Assembly.ModularSystem.Core.Definitions;
using CalriNia.Assembly.ToolTips;
using CalriNia.Assembly.ToolTips.Definitions;
using CalriNia.Assembly.Core.Definitions;
using CalriNia.Assembly.Utilities;
using Microsoft.MixedReality.Toolkit.Utilities;
using System.Reflection;
using Cysharp.Threading.Tasks;
using UnityEngine.Serialization;


namespace CalriNia.Assembly.ModularSystem.Core
{
    [SelectionBase]
    public abstract class Step : MonoBehaviour
    {
        /// <summary>
        /// OnManualConfirm fires only for confirmations that come from interaction, and before
        /// OnConfirmed. OnDestructionRequested is the last act of DeleteAsync, and the step does
        /// not destroy itself here.
        /// </summary>
        internal EventHandler<Step> OnManualConfirm, OnDestructionRequested;
        public EventHandler<Step> OnConfirmed, OnUndo;

        public StepData Data = new StepData();
        
        [field: SerializeField] public int ReferenceIndex { get; private set; }
        public int? SubIndex { get; private set; }
        [SerializeField] protected Interactable _deleteButton;
        [SerializeField] protected Interactable _confirmButton;


        [SerializeField] protected ToolTipHandler _toolTipHandler;
        [field: SerializeField] public bool IsConfirmed { get; private set; }
        [FormerlySerializedAs("SoundOnConfirmed")] public AudioClip ConfirmationSound;
        protected AudioSource _audioSource;

        [field: SerializeField] public Attachable ManagingAttachable { get; internal set; }
        [SerializeField] protected bool _isInTrainingMode;

        [field: SerializeField] public virtual bool IsInitialized { get; protected set; }
        /// <summary>
        /// A tooltip needs a handler, the Init flag and a SubIndex; only SetIndexAsync assigns
        /// SubIndex, and only when it is given a non-null value.
        /// </summary>
        public bool IsReadyToDisplayToolTip => IsInitialized && _toolTipHandler != null && SubIndex != null;

        [field: SerializeField] public virtual bool IsBeingDeleted { get; private set; }
        /// <summary>
        /// In training mode, an initialized step whose data no longer points to a GameObject counts
        /// as invalid. DeleteAsync then waits for IsManaged before it raises its request.
        /// </summary>
        public bool IsInvalid => _isInTrainingMode && IsInitialized && Data.GameObjectReference == null;

        /// <summary>
        /// Stays null until SetToolTipVisibility computes it. While it is null,
        /// SetToolTipStateAsync uses the requested state unchanged.
        /// </summary>
        public bool? ToolTipState { get; internal set; }

        internal bool IsManaged { get; set; }
        public bool IsSoleStep { get; internal set; }



        #region Base Event Functions

        protected virtual void Start()
        {
            _audioSource = GetComponentInChildren<AudioSource>();

            // Only one button is wired: confirm in training mode, delete otherwise. Outside
            // training mode the delete button is used without a null check, so it must be
            // assigned.
            if (_isInTrainingMode)
            {
                if (_confirmButton != null)
                    _confirmButton.OnClick.AddListener(ConfirmStepViaInteraction);
            }
            else
            {
                _deleteButton.OnClick.AddListener(DeleteButtonClicked);
            }
        }

        private void DeleteButtonClicked()
        {
            DeleteAsync();
        }

        #endregion



        #region Init Methods

        public virtual void Init(StepData step, int index)
        {
            Data = step;
            // The passed index replaces any CorrectIndex the incoming data held, and the reference
            // points to this object until a subclass repoints it.
            Data.CorrectIndex = index;
            Data.GameObjectReference = gameObject;
        }

        #endregion



        protected void ConfirmStepViaInteraction()
        {
            // Listeners of OnManualConfirm run while IsConfirmed still holds its old value.
            OnManualConfirm?.Invoke(this, this);

            ConfirmStep();
        }

        public virtual void ConfirmStep()
        {
            // The confirm button stays hidden until Undo shows it again.
            _confirmButton?.gameObject.SetActive(false);

            IsConfirmed = true;
            OnConfirmed?.Invoke(this, this);

            Debug.Log($"[{GetType().Name}] Confirmed Step <b>'#{Data.CorrectIndex}.{SubIndex}'</b>: <i>\"{Data.GetDerivedType().Name}\"</i>.", gameObject);
        }

        public virtual void Undo()
        {
            _confirmButton?.gameObject.SetActive(true);

            IsConfirmed = false;
            OnUndo?.Invoke(this, this);

            Debug.Log($"[{GetType().Name}] Undoing Step <b>'#{Data.CorrectIndex}.{SubIndex}'</b>: \"{Data.GetDerivedType().Name}\".", gameObject);
        }


        #region Set Index

        /// <summary>
        /// Example: SetIndexAsync(4, 2) sets ReferenceIndex to 4 and SubIndex to 2, and outside
        /// training mode it also sets Data.CorrectIndex to 4. In training mode the stored correct
        /// index stays unchanged.
        /// </summary>
        public async void SetIndexAsync(int currentOrderIndex, int? subIndex = null)
        {
            // A step that is being deleted has already destroyed its tooltip, so no index is
            // applied.
            if (IsBeingDeleted)
                return;

            if (!_isInTrainingMode)
                Data.CorrectIndex = currentOrderIndex;

            ReferenceIndex = currentOrderIndex;
            // A null sub-index keeps the SubIndex stored earlier.
            if (subIndex != null)
                SubIndex = subIndex;

            if (!_toolTipHandler)
            {
                // The handler may arrive later through SetToolTip, and the index is applied once
                // it does. If no handler is ever set, this wait never ends.
                await UniTask.WaitUntil(() => _toolTipHandler != null);
            }

            // The tooltip receives the local parameter, not SubIndex. So a call without a
            // sub-index, or a sole step on a virtual attachable, shows only the main index, while
            // SubIndex itself is kept.
            if (ManagingAttachable is VirtualAttachable && IsSoleStep)
                subIndex = null;

            _toolTipHandler.SetToolTip(ReferenceIndex, subIndex);
        }

        #endregion



        #region Destroy Step

        public virtual async void DeleteAsync(bool forced = false)
        {
            // This guard turns repeated delete calls into no-ops.
            if (IsBeingDeleted)
                return;
            IsBeingDeleted = true;


            if (_toolTipHandler != null)
            {
                _toolTipHandler.Destroy();
                // Yields once after destroying the handler, so the destruction request is raised
                // in a later continuation.
                await Task.Yield();
            }

            // An invalid training step waits until its owner marks it managed. If that never
            // happens, the request is never raised.
            if (_isInTrainingMode && IsInvalid)
                await UniTask.WaitUntil(() => IsManaged);

            OnDestructionRequested?.Invoke(this, this);
        }

        #endregion



        internal virtual void SetToolTip(ToolTipHandler toolTipHandler)
        {
            // A second handler still replaces the first; the call only logs a warning.
            if (_toolTipHandler != null)
                Debug.LogWarning($"[{GetType().Name}] This Step already has a ToolTipHandler!", gameObject);
            
            _toolTipHandler = toolTipHandler;
        }

        internal async void SetSpawnPoseAsync(Vector3 position, Quaternion rotation, Attachable attachable)
        {
            if (attachable != null)
            {
                ManagingAttachable = attachable;
                // For pre-assembled attachables the caller resumes before parenting, which happens
                // three frames later under the attachable's parent. The world pose is applied
                // after that parenting in both branches.
                if (ManagingAttachable.IsPreAssembled)
                {
                    await UniTask.DelayFrame(3);
                    transform.SetParent(ManagingAttachable.transform.parent, true);
                }
                else
                {
                    transform.SetParent(AppManager.CurrentAssemblyData.AttachmentManager.RootObject, true);
                }
            }
            else
            {
                // Without an attachable the world pose is still applied, but the parent stays
                // unchanged.
                Debug.LogError($"[{GetType().Name}] No attachable was given as a parameter for <i>\"{name}\"</i>!", gameObject);
            }

            transform.SetPositionAndRotation(position, rotation);
        }


        /// <summary>
        /// Should be called after the Reference to this instances parent <see cref="Attachable"/> has been established.
        /// </summary>
        internal async void LoadSavedPoseAsync(Vector3 position, Quaternion rotation)
        {
            await UniTask.WaitUntil(() => IsInitialized);

            if (ManagingAttachable != null)
            {
                // Pre-assembled or virtual attachables store offsets local to their Proxy,
                // matching the local branch of UpdateData.
                if (ManagingAttachable.IsPreAssembled || ManagingAttachable.AttachableType == AttachedPartType.Virtual)
                {
                    await UniTask.DelayFrame(1);

                    // Waits for either a Proxy or deletion, so a step deleted before its proxy
                    // exists stops waiting.
                    await UniTask.WaitUntil(() => IsBeingDeleted || ManagingAttachable != null && ManagingAttachable.Proxy != null);

                    if (IsBeingDeleted)
                    {
                        Debug.LogWarning($"[{GetType().Name}] Cannot load saved Pose since the '{GetType().Name}' Step is currently being deleted..");
                        return;
                    }

                    transform.SetParent(ManagingAttachable.Proxy.transform, false);
                    transform.ResetLocalTransform(false);

                    // The saved values are read as local to the Proxy, then the method returns
                    // before the world-space assignment below.
                    transform.SetLocalPositionAndRotation(position, rotation);
                    return;
                }
                else
                {
                    // Other attachables keep the step under the root object, and the saved values
                    // are applied as a world pose.
                    transform.SetParent(AppManager.CurrentAssemblyData.AttachmentManager.RootObject, true);
                }
            }
            else
            {
                Debug.LogError($"[{GetType().Name}] No Managing Attachable assigned yet to <i>\"{name}\"</i>!", gameObject);
            }

            transform.SetPositionAndRotation(position, rotation);
        }


        internal virtual void UpdateData()
        {
            var realTransform = transform;

            // Uses the same condition as LoadSavedPoseAsync, so saved poses are read back in the
            // space they were written in. ManagingAttachable must be set before this is called.
            var isLocalOffset = ManagingAttachable.IsPreAssembled || ManagingAttachable.AttachableType == AttachedPartType.Virtual;
            Debug.Log($"[{GetType().Name}] Updating <i>'{(isLocalOffset ? "Local" : "Global")}'</i> Step Data for <b>{Data.GetDerivedType().Name}</b>", gameObject);

            // By default the rotation is stored relative to the attachable. For pre-assembled,
            // non-virtual attachables it is stored relative to the step's parent, which
            // SetSpawnPoseAsync sets to the attachable's parent.
            var inverseRotation = ManagingAttachable.transform.InverseTransformRotation(transform.rotation);
            if (ManagingAttachable.IsPreAssembled && ManagingAttachable.AttachableType != AttachedPartType.Virtual)
            {
                inverseRotation = realTransform.parent.InverseTransformRotation(transform.rotation);
            }

            PoseData poseData = isLocalOffset
                ? new PoseData(new MixedRealityPose(realTransform.localPosition, inverseRotation), WorldOrientation.Local)
                : new PoseData(new MixedRealityPose(realTransform.position, realTransform.rotation), WorldOrientation.Global);

            Data.PoseData = poseData;
        }

        internal void SetToolTipVisibility(ToolTipVisibilityAffectors visibilityAffectors, bool forceUpdate)
        {
            // Example: outside training mode the result is true; in training on Easy with
            // show-order on it is true; any other difficulty, or show-order off, gives false.
            ToolTipState =
                !visibilityAffectors.IsTrainingMode ||
                visibilityAffectors.Difficulty == TrainingDifficulty.Easy && visibilityAffectors.ShowOrderVisibility;
            // Without forceUpdate the value is only stored; SetEnabledState applies it later.
            if (forceUpdate && gameObject.activeInHierarchy)
                SetToolTipStateAsync(ToolTipState.Value);
        }

        internal async void SetToolTipStateAsync(bool newState)
        {
            // A request to show is overridden by ToolTipState, while a request to hide always
            // applies. Example: SetToolTipStateAsync(true) with ToolTipState false hides the
            // tooltip.
            if (newState == true)
            {
                if (ToolTipState.HasValue)
                    newState = ToolTipState.Value;
            }

            // The tooltip is never shown before SetIndexAsync has supplied a sub-index.
            await UniTask.WaitUntil(() => IsReadyToDisplayToolTip);
            _toolTipHandler.gameObject.SetActive(newState);
        }

        internal virtual void SetEnabledState(bool newState)
        {
            if (gameObject == null)
                return;

            gameObject.SetActive(newState);
            if (newState == true)
            {
                // Re-enabling a step re-applies the stored tooltip state.
                if (ToolTipState.HasValue)
                    SetToolTipStateAsync((bool)ToolTipState);
            }
        }


        // The interactable color can only be refreshed, when an update is performed
        protected async void ResetButtonsAsync()
        {
            if (_deleteButton != null)
            {
                // Toggles each button off and on again across one yield, one button after the
                // other.
                _deleteButton.gameObject.SetActive(!_deleteButton.gameObject.activeInHierarchy);
                await Task.Yield();
                _deleteButton.gameObject.SetActive(!_deleteButton.gameObject.activeInHierarchy);
            }

            if (_confirmButton != null)
            {
                _confirmButton.gameObject.SetActive(!_confirmButton.gameObject.activeInHierarchy);
                await Task.Yield();
                _confirmButton.gameObject.SetActive(!_confirmButton.gameObject.activeInHierarchy);
            }
        }
    }
}

/*
 * Drives one cross-section widget, a hand-manipulated object that starts parked in a menu and
 * becomes a live tool once it is dragged far enough from its spawn pose. Initialize supplies the
 * setup container. Start builds a separate floating UI and hooks the MRTK manipulation and hover
 * events. While dragging, Update grows the widget and detaches it past the configured distance;
 * after that it streams position updates to the mediator and applies plane or box alignment. Lock
 * state flows from the UI toggle into the manipulation constraints and out to a shared network
 * container, and lock changes from other connections flow back in.
 */
using System;
using System.Collections;
using CalriNia.ARES.Systems.SceneManagement;
using CalriNia.VeldeLin.Core.Application;
using CalriNia.VeldeLin.Core.GUI;
using CalriNia.VeldeLin.Core.Services;
using Microsoft.MixedReality.Toolkit.UI;
using Microsoft.MixedReality.Toolkit.Utilities;
using TPro = TMPro;
using UnityEngine;
using UtilityBox;
using UtilityBox.MixedReality;
using Zenject;
using CoroutineHandler = UtilityBox.CoroutineHandler;

namespace CalriNia.ARES.Systems.ObjectInteraction.CrossSection
{
    public class CrossSectionWidget : CalriNiaGUIElement
    {
        
        #region Fields
        
        /// <summary>
        /// Looked up with GetComponent in Initialize when not assigned in the inspector;
        /// SetColliderEnabled switches it on and off.
        /// </summary>
        [SerializeField] private Collider _collider;
        /// <summary>
        /// True between manipulation start and end; while the widget is active, each Update with
        /// this set sends a position update.
        /// </summary>
        [SerializeField] [Header("Debug")] private bool _isPicked;
        [SerializeField] private bool _isResetted;
        /// <summary>
        /// False while the widget sits in the menu and true once detached or created detached; it
        /// gates UI showing, mediator callbacks and which branch of Update runs.
        /// </summary>
        [SerializeField] private bool _isActive;

        private Interactable _deleteButton;
        private Interactable _clippingButton;
        [SerializeField] private TPro.TextMeshPro _grabMeText;

        [SerializeField] private TPro.TextMeshPro _widgetNumberText;
        /// <summary>
        /// Holds the prefab until Start replaces it with a scene instance that has no parent.
        /// </summary>
        [SerializeField] private CrossSectionWidgetUi _crossSectionWidgetUi;

        // Dependencies
        [Inject] private SceneManagementMediator _sceneManagementMediator;
        [Inject] private CrossSectionWidgetMediator _crossSectionWidgetMediator;
        /// <summary>
        /// Spawn pose, detach distance and scales, read every frame by Update, so Initialize must
        /// run before the first Update.
        /// </summary>
        private CrossSectionWidgetSetupContainer _widgetSetupContainer;
        private CrossSectionWidgetsGUIActions _guiActions;
        private GameObject _worldOrigin;
        /// <summary>
        /// Last box alignment type seen, so the import-model toast fires only when the type changes
        /// and not on every frame.
        /// </summary>
        private BoxAlingmentType _boxAlingmentTypeOldState;

        private CrossSectionType _crossSectionType;
        private CrossSectionGroupType _crossSectionGroupType;
        private ScaleParentButNotChild _scaleParentButNotChild;
        private ObjectManipulator _objectManipulator;

        private MoveAxisConstraint _moveAxisConstraint;
        private RotationAxisConstraint _rotationAxisConstraint;
        private MinMaxScaleConstraint _scaleAxisConstraint;

        public bool IsActive
        {
            get => _isActive;
            set => _isActive = value;
        }

        public CrossSectionType WidgetType
        {
            get => _crossSectionType;
            set => _crossSectionType = value;
        }

        public CrossSectionGroupType GroupType => _crossSectionGroupType;

        private CoroutineHandler _coroutineHandler;

        /// <summary>
        /// Stored even before the UI exists, so Start can reapply it once the UI is built.
        /// </summary>
        private bool _lockUi;
        public bool LockUi => _lockUi;

        #endregion

        #region Unity Methods
        /// <summary>
        /// Fetches the manipulation components and registers the handlers on every enable, the same
        /// as Start does. Removing each handler before adding it keeps the second registration from
        /// doubling the calls. The number label is hidden on every enable.
        /// </summary>
        void OnEnable()
        { //Get necessary components
            _objectManipulator = GetComponent<ObjectManipulator>();
            _moveAxisConstraint = GetComponent<MoveAxisConstraint>();
            _rotationAxisConstraint = GetComponent<RotationAxisConstraint>();
            _scaleAxisConstraint = GetComponent<MinMaxScaleConstraint>();

            //Add Listeners to ObjectManipulator Events
            _objectManipulator.OnManipulationStarted.RemoveListener(ObjectManipulator_ManipulationStarted);
            _objectManipulator.OnManipulationEnded.RemoveListener(ObjectManipulator_ManipulationEnded);
            _objectManipulator.OnHoverEntered.RemoveListener(ObjectManipulator_HoverEntered);
            _objectManipulator.OnHoverExited.RemoveListener(ObjectManipulator_HoverExited);
            _objectManipulator.OnManipulationStarted.AddListener(ObjectManipulator_ManipulationStarted);
            _objectManipulator.OnManipulationEnded.AddListener(ObjectManipulator_ManipulationEnded);
            _objectManipulator.OnHoverEntered.AddListener(ObjectManipulator_HoverEntered);
            _objectManipulator.OnHoverExited.AddListener(ObjectManipulator_HoverExited);

            _widgetNumberText.SetActiveGameObject(false);
        }
        void Start()
        {
            //Get necessary components
            _objectManipulator = GetComponent<ObjectManipulator>();
            _moveAxisConstraint = GetComponent<MoveAxisConstraint>();
            _rotationAxisConstraint = GetComponent<RotationAxisConstraint>();
            _scaleAxisConstraint = GetComponent<MinMaxScaleConstraint>();

            //Add Listeners to ObjectManipulator Events
            _objectManipulator.OnManipulationStarted.RemoveListener(ObjectManipulator_ManipulationStarted);
            _objectManipulator.OnManipulationEnded.RemoveListener(ObjectManipulator_ManipulationEnded);
            _objectManipulator.OnHoverEntered.RemoveListener(ObjectManipulator_HoverEntered);
            _objectManipulator.OnHoverExited.RemoveListener(ObjectManipulator_HoverExited);
            _objectManipulator.OnManipulationStarted.AddListener(ObjectManipulator_ManipulationStarted);
            _objectManipulator.OnManipulationEnded.AddListener(ObjectManipulator_ManipulationEnded);
            _objectManipulator.OnHoverEntered.AddListener(ObjectManipulator_HoverEntered);
            _objectManipulator.OnHoverExited.AddListener(ObjectManipulator_HoverExited);

            // World origin is the reference rotation for world-space box alignment and is also
            // passed to plane alignment.
            _worldOrigin = CalnoDex.GetService<IVeldeLinWorldService>().AppWorldTransform.gameObject;
            _coroutineHandler = new CoroutineHandler(this);
            // Starts from the mediator's current box alignment so the first Update does not count
            // it as a change.
            _boxAlingmentTypeOldState = _crossSectionWidgetMediator.BoxWidgetGroupAlignmentType;

            //Create ui
            _crossSectionWidgetUi = Instantiate(_crossSectionWidgetUi);
            _crossSectionWidgetUi.SetWidget(this);
            // The clone stays inactive while its buttons are wired and the lock state is applied,
            // then is turned back on before placement.
            _crossSectionWidgetUi.gameObject.SetActive(false);

            _crossSectionWidgetUi._deleteButton.OnClick.AddListener(DeleteButton_OnClick);
            _crossSectionWidgetUi._clippingButton.OnClick.AddListener(ClipButton_OnClick);

            _crossSectionWidgetUi._lockUIToggleButton.OnClick.AddListener(LockUI_OnClick);
            // Applies any lock state that was set through SetLockUIState before Start ran.
            SetLockUIState(_lockUi);


            _crossSectionWidgetUi.gameObject.SetActive(true);

            // StayOnMeshTop receives the widget's first child mesh renderer and the UI object,
            // which ties the floating UI's placement to the widget's mesh.
            StayOnMeshTop stayOnMeshTop =
                _crossSectionWidgetUi.transform.GetComponent<StayOnMeshTop>();
            MeshRenderer meshRenderer = GetComponentInChildren<MeshRenderer>();
            stayOnMeshTop.TargetMeshRenderer = meshRenderer;
            stayOnMeshTop.TargetObject = _crossSectionWidgetUi.gameObject;
            stayOnMeshTop.enabled = true;
            
            
            // Hides the button parent even for menu widgets, which the IsActive check would
            // otherwise skip; hovering shows it again later.
            SetEnableUIParentObject(false,true);
            
            // Subscribes to the shared container for this widget type so lock states set on other
            // connections reach this widget.
            _crossSectionWidgetMediator.GetWidgetNetworkContainer(_crossSectionType).WidgetNetworkContainerChanged += WidgetNetworkContainer_ContainerChanged;
        }

        /// <summary>
        /// Applies a lock change only when the container's owner is another connection and this
        /// widget is detached. Changes owned by this connection are skipped because LockUI_OnClick
        /// has already applied them locally.
        /// </summary>
        private void WidgetNetworkContainer_ContainerChanged(CrossSectionToolNetworkContainer widgetNetworkContainer)
        {
            bool lockState = widgetNetworkContainer.LockUi;
            if (GetWidgetNetworkContainer().IsMyConnectionId(widgetNetworkContainer.CurrentOwnerNetworkID))
            {
                return;
            }

            if (!IsActive)
            {
                return;
            }

            SetLockUIState(lockState);
        }

        /// <summary>
        /// Reads the toggle's state after the click, applies it locally, then stores it in the
        /// shared container for this widget type.
        /// </summary>
        private void LockUI_OnClick()
        {
            var lockState = _crossSectionWidgetUi._lockUIToggleButton.IsToggled;
            SetLockUIState(lockState);
            GetWidgetNetworkContainer().LockUi = lockState;
        }

        public void SetLockUIState(bool lockUi)
        {
            _lockUi = lockUi;
            if (_crossSectionWidgetUi == null)
            {
                return;
            }

            _crossSectionWidgetUi.SetUiLockState(lockUi);
            FreezeWidget(lockUi);
        }

        /// <summary>
        /// Locking freezes movement and rotation and enables the min/max scale constraint pinned at
        /// the current scale. Unlocking frees movement and disables the scale constraint, then
        /// reapplies the rotation freeze limited to one-handed manipulation. As a result,
        /// one-handed rotation stays blocked in both states.
        /// </summary>
        private void FreezeWidget(bool lockUi)
        {
            MrtkUtil.FreezeMovement(_moveAxisConstraint, lockUi);
            MrtkUtil.FreezeRotation(_rotationAxisConstraint, lockUi);
            _scaleAxisConstraint.enabled = lockUi;

            if (lockUi)
            {
                // Only the x component is used, so a non-uniform scale is pinned by its x value.
                MrtkUtil.FreezeScale(_scaleAxisConstraint, transform.localScale.x);
            }

            _rotationAxisConstraint.HandType = ManipulationHandFlags.OneHanded | ManipulationHandFlags.TwoHanded;
            if (!lockUi)
            {
                _rotationAxisConstraint.HandType = ManipulationHandFlags.OneHanded;
                MrtkUtil.FreezeRotation(_rotationAxisConstraint, true);
            }
        }

        /// <summary>
        /// The label shows "2" when the type name contains a 2 (for example Box2) and "1" otherwise
        /// (for example Box or Plane). Nothing happens when no label is assigned.
        /// </summary>
        public void SetEnableWidgetNumberText(bool enable)
        {
            if (_widgetNumberText != null)
            {
                string widgetNumberStr = WidgetType.ToString().Contains("2") ? "2" : "1";
                _widgetNumberText.text = widgetNumberStr;
                _widgetNumberText.SetActiveGameObject(enable);
            }
        }

        #endregion

        #region Handle Drag & Drop functionality

        /// <summary>
        /// Any grab, whether in the menu or detached, hides the grab-me hint.
        /// </summary>
        private void ObjectManipulator_ManipulationStarted(ManipulationEventData eventData)
        {
            PickUp();
            SetActiveGrabMeText(false);
        }

        private void ObjectManipulator_ManipulationEnded(ManipulationEventData eventData)
        {
            Dropped();
        }

        /// <summary>
        /// Cancels a delayed hide left by an earlier exit, so hovering again within 3 seconds keeps
        /// the UI up.
        /// </summary>
        private void ObjectManipulator_HoverEntered(ManipulationEventData eventData)
        {
            _coroutineHandler?.Stop();

            SetEnableUIParentObject(true);
            SetLockUIState(_lockUi);
        }

        /// <summary>
        /// Hides the UI 3 seconds after the hover leaves, unless a new hover stops it first.
        /// </summary>
        private void ObjectManipulator_HoverExited(ManipulationEventData eventData)
        {
            _coroutineHandler.Start(DisableUIParentDelayed(3f));
        }

        /// <summary>
        /// The clip flag is toggled for the whole group, not only for this widget.
        /// </summary>
        private void ClipButton_OnClick()
        {
            _crossSectionWidgetMediator.ToggleWidgetGroupClipFlag(_crossSectionGroupType);
        }

        #endregion

        #region Widget Methods

        void Update()
        {
            if (!_isActive) // only the widget in menu that is able to detach. When it is detached then the detached be in the IsActiveBranch
            {
                // Worked example: start scale 0.07, extra scale 0.07 and detach distance 0.2. A
                // drag of 0.1 gives half the extra, so the scale is 0.105; at 0.2 or beyond it
                // stops at 0.14.
                float distanceFromSpawnPosition =
                    Vector3.Distance(transform.localPosition, _widgetSetupContainer.StartLocalPosition);
                float detachDistance = _widgetSetupContainer.Distance;

                transform.localScale = CalculateWidgetScale(distanceFromSpawnPosition, detachDistance);

                // The comparison is strictly greater, so a drag of exactly the distance keeps the
                // widget in the menu. Once _isActive is set this branch no longer runs, so
                // detachment is reported once.
                if (distanceFromSpawnPosition > detachDistance)
                {
                    _crossSectionWidgetMediator?.OnCrossSectionDetached(this);
                    _isActive = true;
                    
                    // The container is read, changed and written back under the same key, so the
                    // dictionary holds the update even if its entries are copied values.
                    CrossSectionToolNetworkContainer networkContainer = _crossSectionWidgetMediator.WidgetToolNetworkContainers[WidgetType];
                    networkContainer.IsActive = true;
                    _crossSectionWidgetMediator.WidgetToolNetworkContainers[WidgetType] = networkContainer;
                }
            }
            else if (_isPicked)
            {
                // Only a detached widget that is being held reports its position.
                _crossSectionWidgetMediator.OnCrossSectionPositionUpdate(this);
            }

            // A locked widget keeps its pose; otherwise alignment is reapplied every frame and can
            // override a manual rotation.
            if (!_lockUi)
            {
                SetThePlaneWidgetAlignment();
                SetTheBoxWidgetAlignment();
            }
        }

        /// <summary>
        /// The UI is a separate root object, so destroying the widget alone would leave it behind.
        /// </summary>
        private void OnDestroy()
        {
            if (_crossSectionWidgetUi != null)
            {
                Destroy(_crossSectionWidgetUi.gameObject);
            }
        }
        
        /// <summary>
        /// Snaps a menu widget that was released before detaching back to its spawn scale, position
        /// and rotation.
        /// </summary>
        private void ResetWidgetState()
        {
            transform.localScale = _widgetSetupContainer.StartLocalScalation;
            transform.localPosition = _widgetSetupContainer.StartLocalPosition;
            transform.localRotation = _widgetSetupContainer.StartLocalRotation;
        }
        
        /// <summary>
        /// Linear growth from the start scale toward start plus additional scale, using the
        /// fraction of the detach distance travelled, clamped to 0..1.
        /// </summary>
        private Vector3 CalculateWidgetScale(float distanceFromSpawnPoint, float detachDistance)
        {
            float detachmentPercentage = distanceFromSpawnPoint / detachDistance;
            detachmentPercentage = Mathf.Clamp01(detachmentPercentage);

            return _widgetSetupContainer.StartLocalScalation +
                   _widgetSetupContainer.AdditionalDetachLocalScalation * detachmentPercentage;
        }
        #endregion

        #region Abstract Methods

        public void SetActiveGrabMeText(bool active)
        {
            _grabMeText.SetActiveGameObject(active);
        }

        public void DeleteButton_OnClick()
        {
            DeleteButton(true);
        }

        /// <summary>
        /// Order: the mediator is told of the deletion first. When synced, the widget is removed
        /// for other users and the menu widget ids are updated. Only then are shaders of non-active
        /// widgets turned off and the object destroyed. With isSync false only the local steps run;
        /// isRemoveId2 is only forwarded.
        /// </summary>
        public void DeleteButton(bool isSync = true, bool isRemoveId2 = false)
        {
            if (_crossSectionWidgetMediator == null)
            {
                Debug.LogError("_crossSectionWidgetMediator is null");
                return;
            }

            _crossSectionWidgetMediator.OnCrossSectionDeleted(this, isSync);
            if (isSync)
            {
                _crossSectionWidgetMediator.DeleteWidgetInMultiUser(_crossSectionType, isRemoveId2);
                _crossSectionWidgetMediator.ChangeMenuWidgetIdOnDelete(_crossSectionType, _crossSectionGroupType);
            }

            _crossSectionWidgetMediator.DisableAllNonActiveWidgetShaders();
            Destroy(gameObject);
        }

        #endregion

        #region UI

        /// <summary>
        /// Runs through CoroutineHandler so a later hover can stop it before it fires.
        /// </summary>
        private IEnumerator DisableUIParentDelayed(float delay)
        {
            yield return new WaitForSeconds(delay);
            SetEnableUIParentObject(false);
        }
        
        /// <summary>
        /// Menu widgets (IsActive false) never toggle their UI unless ignoreIsActiveFlag is set.
        /// The method returns early while the UI is not built yet.
        /// </summary>
        private void SetEnableUIParentObject(bool enable, bool ignoreIsActiveFlag = false)
        {
            if (_crossSectionWidgetUi == null) return;

            GameObject uiParentObject = _crossSectionWidgetUi._uiParentObject.gameObject;
            if (ignoreIsActiveFlag)
            {
                uiParentObject.SetActive(enable);
                return;
            }
            if (IsActive)
            {
                uiParentObject.SetActive(enable);
            }
        }
        #endregion
        
        /// <summary>
        /// Resets the pick and active flags, so a caller that wants a detached widget must set
        /// IsActive after this call, as CreateWidgetInMenu does.
        /// </summary>
        public void Initialize(CrossSectionWidgetSetupContainer container, CrossSectionWidgetsGUIActions guiActions)
        {
            _isPicked = false;
            _isActive = false;

            _widgetSetupContainer = container;

            _crossSectionType = container.Type;
            _crossSectionGroupType = container.GroupType;

            _guiActions = guiActions;

            if (_collider == null)
            {
                _collider = GetComponent<Collider>();
            }
        }

        /// <summary>
        /// Plane alignment is delegated to the mediator together with the group alignment type and
        /// the world origin.
        /// </summary>
        private void SetThePlaneWidgetAlignment()
        {
            if (WidgetType == CrossSectionType.Plane)
            {
                _crossSectionWidgetMediator.SetPlaneWidgetAlignment(
                    _crossSectionWidgetMediator.PlaneWidgetGroupAlignmentType, this, _worldOrigin);
            }
        }

        /// <summary>
        /// Applies only to detached Box and Box2 widgets. Rotation copies either the world origin
        /// or the first model of the active space; position is left untouched.
        /// </summary>
        private void SetTheBoxWidgetAlignment()
        {
            if (WidgetType == CrossSectionType.Box || WidgetType == CrossSectionType.Box2)
            {
                if (_isActive)
                {
                    AresSpace space = null;
                    if (_crossSectionWidgetMediator.BoxWidgetGroupAlignmentType == BoxAlingmentType.AlignToWorldspace)
                    {
                        transform.rotation = _worldOrigin.transform.rotation;
                    }
                    else if (_crossSectionWidgetMediator.BoxWidgetGroupAlignmentType ==
                             BoxAlingmentType.AlignToModel)
                    {
                        space = _sceneManagementMediator.SceneObjectRegistry.ActiveSpace;
                        if (space.Models.IsValidList()) //pretending there is ONLY ONE MODEL in the WORLD
                        {
                            AresModel model = space.Models.FirstItem();
                            transform.rotation = model.transform.rotation;
                        }
                    }

                    // The toast fires once per switch to model alignment while the active space
                    // has no models.
                    if (_crossSectionWidgetMediator.BoxWidgetGroupAlignmentType !=
                        _boxAlingmentTypeOldState)
                    {
                        if (_crossSectionWidgetMediator.BoxWidgetGroupAlignmentType == BoxAlingmentType.AlignToModel &&
                            !space.Models.IsValidList())
                        {
                            _crossSectionWidgetMediator.ShowToastMessage_ImportModelToAlign();
                        }

                        _boxAlingmentTypeOldState = _crossSectionWidgetMediator.BoxWidgetGroupAlignmentType;
                    }
                }
            }
        }

        /// <summary>
        /// Logs an error and does nothing when no collider was found.
        /// </summary>
        public void SetColliderEnabled(bool enable)
        {
            if (_collider == null)
            {
                Debug.LogError("Missing collider");
                return;
            }

            _collider.enabled = enable;
        }

        /// <summary>
        /// The flag is set for menu widgets too, but only detached widgets notify the mediator.
        /// </summary>
        public void PickUp()
        {
            _isPicked = true;
            if (_isActive && _crossSectionWidgetMediator != null)
            {
                _crossSectionWidgetMediator.OnPickedUpCrossSectionWidget(this);
            }
        }

        /// <summary>
        /// A menu widget dropped before it passed the detach distance returns to its spawn pose; a
        /// detached widget notifies the mediator instead.
        /// </summary>
        private void Dropped()
        {
            _isPicked = false;

            if (_isActive)
            {
                if (_crossSectionWidgetMediator != null)
                {
                    _crossSectionWidgetMediator.OnCrossSectionReleased(this);
                }
            }
            else
            {
                ResetWidgetState();
            }
        }

        public CrossSectionToolNetworkContainer GetWidgetNetworkContainer()
        {
            return _crossSectionWidgetMediator.GetWidgetNetworkContainer(_crossSectionType);
        }

        /// <summary>
        /// The lock flag comes from the toggle button, which SetUiLockState keeps in step with the
        /// lock state.
        /// </summary>
        public CrossSectionData ToCrossSectionData()
        {
            return new CrossSectionData(transform, WidgetType, _crossSectionWidgetUi._lockUIToggleButton.IsToggled);
        }
    }
}

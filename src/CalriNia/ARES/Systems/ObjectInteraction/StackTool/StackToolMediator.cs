/*
 * Drives the stacking panel and links local selection and deletion events to the stacking tool and
 * its network synchronisation. Initialize gets the selection service, sets up the tool UI, then
 * initializes each view model and registers it as a binding source. OnDestroy unsubscribes and
 * removes those sources in the same order. Opening the panel fires a StackingPanelOpenedSignal,
 * switches to point-and-commit selection and shows the bounding box. While registered, a selection
 * change is pushed into the selection view model and sent to peers, and a model deletion removes
 * the model from the tool and resets remote UIs. The boolean flags keep each event subscription to
 * at most one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using CalriNia.ARES.GlobalGUI.MultiPanelWindow;
using CalriNia.ARES.Systems.Notifications;
using CalriNia.ARES.Systems.ObjectInteraction.Manipulation;
using CalriNia.ARES.Systems.ObjectInteraction.Selection;
using CalriNia.ARES.Systems.SceneManagement;
using CalriNia.ARES.Systems.Tools.BoundingBoxWidget;
using CalriNia.ARES.Systems.Hierarchy;
using CalriNia.VeldeLin.Core.Application;
using CalriNia.VeldeLin.Core.Services;
using CalriNia.VeldeLin.Definitions.HierarchyService;
using CalriNia.VeldeLin.Definitions.ObjectInteractionService.SelectionService;
using CalriNia.Services.HierarchyService;
using UnityEngine.Localization;
using Zenject;
using BindingManager = Peppermint.DataBinding.BindingManager;

namespace CalriNia.ARES.Systems.ObjectInteraction.StackTool
{
    /// <summary>
    /// Mediator class for the Stacking function. 
    /// </summary>
    public class StackToolMediator : BasePanelMediator
    {
        [SerializeField]
        private SelectionPanelMediator _selectionPanel;
        [SerializeField]
        private ObjectInteractionStateHandler _interactionStateHandler;
        [SerializeField]
        private ManipulationPanelMediator _manipulationPanelMediator;
        [SerializeField]
        private SceneViewManager sceneViewManager;

        /// <summary>
        /// Notification containers that the public Notify* methods pass to the notification
        /// service, one warning each.
        /// </summary>
        [SerializeField]
        private ARESCancelConfirmationNotificationContainer _missingSelectionWarning;
        [SerializeField]
        private ARESCancelConfirmationNotificationContainer _useHierarachyToSelectWarning;
        [SerializeField]
        private ARESCancelConfirmationNotificationContainer _selectedSameObjectTwiceWarning;
        [SerializeField]
        private ARESCancelConfirmationNotificationContainer _usePointAndCommitToSelectWarning;
        [SerializeField]
        private ARESCancelConfirmationNotificationContainer _modelsSelectionNotSupportedWarning;

        [SerializeField]
        public LocalizedString SelectObjectNotificationText;
        [SerializeField]
        public LocalizedString CancelSelectionNotificationText;

        [Inject]
        private readonly SignalBus _signalBus;

        [Inject]
        private AlignmentViewModel _alignViewModel;
        [Inject]
        private StackingModel _dataModel;
        [Inject]
        private InsideStackingModeViewModel _insideModeViewModel;
        /// <summary>
        /// These flags record whether the delete and selection-changed handlers are subscribed, so
        /// repeated Register/Deregister calls never add or remove a handler twice.
        /// </summary>
        private bool _isDeleteRegistered = false;
        private bool _isSelectionChangedRegistered = false;

        [Inject]
        private OutsideStackingModeViewModel _outsideModeViewModel;
        /// <summary>
        /// The selection service
        /// </summary>
        private ICalriNiaSelectionService _selectionService;

        [Inject]
        private StackingSelectionViewModel _selectionViewModel;

        [Inject]
        private StackingPanelViewModel _stackingPanelViewModel;

        [Inject]
        private StackingTool _stackingTool;
        [Inject]
        private StackToolSynchronisation _stackToolSynchronisation;
        public BoundingBoxConfiguration BoxConfiguration;

        /// <summary>
        /// The Manipulation model.
        /// </summary>
        protected ManipulationModel ManipulationModel => _manipulationPanelMediator.ManipulationModel;

        public StackingTool StackingTool => _stackingTool;
        public StackingPanelViewModel StackingPanelViewModel => _stackingPanelViewModel;
        public AlignmentViewModel AlignViewModel => _alignViewModel;
        public InsideStackingModeViewModel InsideStackingInsideModeViewModel => _insideModeViewModel;
        public OutsideStackingModeViewModel OutsideStackingInsideModeViewModel => _outsideModeViewModel;

        /// <summary>
        /// Resolved from CalnoDex on every use rather than stored.
        /// </summary>
        private ICalriNiaNotificationService _notificationService => CalnoDex.NotificationService;
        private Transform AppWorldTransform => CalnoDex.AppWorldService.AppWorldTransform;
        public StackingModel DataModel => _dataModel;

        /// <summary>
        /// The delete handler is removed unconditionally. Removing a delegate that was never added
        /// is a no-op in C#, so this is harmless when RegisterSelectionDelete was never called.
        /// </summary>
        protected override void OnDestroy()
        {
            sceneViewManager.DeletingModelStarted -= SceneViewManager_ModelDeleted;
            DeregisterSelectionUpdates();
            RemoveViewModels();
        }

        /// <inheritdoc/>
        public override void Initialize()
        {
            base.Initialize();
            // The service must be assigned before any call to RegisterSelectionUpdates, which
            // subscribes to its event.
            _selectionService = CalnoDex.GetService<ICalriNiaSelectionService>();

            _stackingTool.InitializeUi();

            InitializeViewModels();
        }
        /// <summary>
        /// Each view model is initialized before it is added as a binding source, so bindings never
        /// read an uninitialized model. RemoveViewModels undoes this in the same order.
        /// </summary>
        private void InitializeViewModels()
        {
            // Initialize and bind the view model to the stacking panel
            _stackingPanelViewModel.Initialize();
            BindingManager.Instance.AddSource(_stackingPanelViewModel);

            // Initialize and bind the alignment subview model to the stacking panel
            _alignViewModel.Initialize();
            BindingManager.Instance.AddSource(_alignViewModel);

            // Initialize and bind the inside mode subview model to the stacking panel
            _insideModeViewModel.Initialize();
            BindingManager.Instance.AddSource(_insideModeViewModel);

            // Initialize and bind the outside mode subview model to the stacking panel
            _outsideModeViewModel.Initialize();
            BindingManager.Instance.AddSource(_outsideModeViewModel);

            // Initialize and bind the selection subview model to the stacking panel
            _selectionViewModel.Initialize();
            BindingManager.Instance.AddSource(_selectionViewModel);

        }
        private void SceneViewManager_ModelDeleted(SceneFileInfo model)
        {
            // The model's ImportID, as a string, is the node name the stacking tool uses to find
            // and drop the deleted model.
            string modelNodeName = model.LocalModelData.ImportID.ToString();
            _stackingTool.DeleteModel(modelNodeName);
            // RPC_ResetUi only sends while a session is active, so a deletion outside a session
            // affects only the local tool.
            _stackToolSynchronisation.RPC_ResetUi();
        }
        /// <summary>
        /// Clears the local stacking UI, then clears the shared sync state and tells peers to clear
        /// theirs.
        /// </summary>
        public void RemoveAll()
        {
            _stackingPanelViewModel.ResetUiStacking();
            _stackToolSynchronisation.RPC_ResetUi();
        }
        private void OnPanelOpened(bool isOpen)
        {
            // The signal carries the panel's new open state: true from OpenGUI, false from
            // CloseGUI.
            var signal = new StackingPanelOpenedSignal(isOpen);

            _signalBus.Fire(signal);
        }
        public override void OpenGUI()
        {
            OnPanelOpened(true);

            var interactionState = InteractionState.SelectionTabSelected;
            // The selection-mode switch is kept out of undo/redo history.
            UndoRedoMediator.IgnoreNextUserAction();
            _interactionStateHandler.UpdateSelectionMode(SelectionModes.SelectPointAndCommit, interactionState);
            // The box is shown before base.OpenGUI runs. CloseGUI hides it with
            // HideShowBoundingBox before closing.
            _stackingTool.ShowBoundingBox();
            base.OpenGUI();
        }

        public override void CloseGUI()
        {
            _stackingTool.HideShowBoundingBox();
            OnPanelOpened(false);
            base.CloseGUI();
        }

        /// <summary>
        /// The handler unsubscribes itself first, so each RegisterSelectionUpdates call yields at
        /// most one handled selection change. Something must register again before the next change
        /// is processed.
        /// </summary>
        private void SelectionService_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            DeregisterSelectionUpdates();

            // A null event or an empty After set counts as "nothing selected". The stacking
            // selection is disabled and the panel selection is cleared. Because the handler is
            // already unsubscribed, any selection event raised while clearing does not re-enter
            // it.
            if (e == null || e.After.Count <= 0)
            {
                _selectionViewModel.DisableSelection();
                DeselectAllSelections();
                return;
            }

            // This reads ElementSelectedProperty rather than e.After. The HashSet removes
            // duplicate references, and Single throws unless exactly one distinct element remains.
            // For example, two different selected elements give an InvalidOperationException.
            var singleSelectedElement = new HashSet<HierarchyTreeElement>(ElementSelectedProperty.AllSelectedElements).Single();

            // The game object of the first root of the element's hierarchy tree. It is sent as the
            // parent reference so peers can find the tree by its network ID.
            var referenceObject = singleSelectedElement.HierarchyTree.Roots[0].ModelNode.gameObject;

            var updateInfo = new SelectionUpdateInfo
            {
                SelectedModel = singleSelectedElement,
                IsSelectedFromHierarchyPanel = sender is SpaceManagerListActionsHandler
            };

            _selectionViewModel.UpdateSelection(updateInfo);
            // CurrentSelectedIndex is read after UpdateSelection, so peers receive the slot index
            // as the view model leaves it after this update.
            _stackToolSynchronisation.RPC_SendSelectionModel(_selectionViewModel.CurrentSelectedIndex, singleSelectedElement.ModelNode.gameObject, referenceObject, updateInfo.IsSelectedFromHierarchyPanel);
        }

        public void UpdateInteractionState(SelectionModes newMode)
        {
            // As in OpenGUI, the mode change is not recorded as an undoable user action.
            UndoRedoMediator.IgnoreNextUserAction();
            _interactionStateHandler.ChangeToSelectionMode(newMode);
        }

        public void DeselectAllSelections()
        {
            // The selection panel reference may be left unassigned, in which case nothing is
            // deselected.
            if (_selectionPanel != null)
            {
                _selectionPanel.DeselectAll();
            }
        }

        public void NotifyDuplicateSelection()
        {
            _notificationService.CreateNotification(_selectedSameObjectTwiceWarning);
        }
        public void NotifyModelsSelectionNotSupportedWarning()
        {
            _notificationService.CreateNotification(_modelsSelectionNotSupportedWarning);
        }

        public void NotifyMissingSelectionWarning()
        {
            _notificationService.CreateNotification(_missingSelectionWarning);
        }

        public void NotifyMissingHierarchySelected()
        {
            _notificationService.CreateNotification(_useHierarachyToSelectWarning);
        }

        public void NotifyMissingPointAndCommitSelected()
        {
            _notificationService.CreateNotification(_usePointAndCommitToSelectWarning);
        }
        public void ResetUi()
        {
            // Clears the panel selection, then refreshes the object names shown by the selection
            // view model.
            DeselectAllSelections();
            _selectionViewModel.UpdateObjectNames();
        }

        /// <summary>
        /// Each source is removed from the binding manager before its view model is destroyed, so
        /// no binding keeps observing a destroyed model.
        /// </summary>
        private void RemoveViewModels()
        {
            // Deinitialize the panel viewmodel and remove from binding manager
            BindingManager.Instance.RemoveSource(_stackingPanelViewModel);
            _stackingPanelViewModel.Destroy();

            // Deinitialize the subpanel viewmodel and remove from binding manager
            BindingManager.Instance.RemoveSource(_alignViewModel);
            _alignViewModel.Destroy();

            // Deinitialize the subpanel viewmodel and remove from binding manager
            BindingManager.Instance.RemoveSource(_insideModeViewModel);
            _insideModeViewModel.Destroy();

            // Deinitialize the subpanel viewmodel and remove from binding manager
            BindingManager.Instance.RemoveSource(_outsideModeViewModel);
            _outsideModeViewModel.Destroy();

            // Deinitialize the subpanel viewmodel and remove from binding manager
            BindingManager.Instance.RemoveSource(_selectionViewModel);
            _selectionViewModel.Destroy();
        }

        /// <summary>
        /// Register to the selection delete
        /// </summary>
        public void RegisterSelectionDelete()
        {
            // Subscribes only on the first call. Later calls do nothing until
            // DeregisterSelectionDelete clears the flag.
            if (!_isDeleteRegistered)
            {
                _isDeleteRegistered = true;
                sceneViewManager.DeletingModelStarted += SceneViewManager_ModelDeleted;
            }
        }

        /// <summary>
        /// Deregister from the selection delete
        /// </summary>
        public void DeregisterSelectionDelete()
        {
            if (_isDeleteRegistered)
            {
                _isDeleteRegistered = false;
                sceneViewManager.DeletingModelStarted -= SceneViewManager_ModelDeleted;
            }
        }

        /// <summary>
        /// Register to the selection update
        /// </summary>
        public void RegisterSelectionUpdates()
        {
            // Needs _selectionService, which Initialize assigns.
            if (!_isSelectionChangedRegistered)
            {
                _isSelectionChangedRegistered = true;
                _selectionService.SelectionChangedEvent += SelectionService_SelectionChanged;
            }
        }

        /// <summary>
        /// Deregister from the selection update
        /// </summary>
        public void DeregisterSelectionUpdates()
        {
            // The flag check makes this safe to call repeatedly. The selection handler itself
            // calls this on every event.
            if (_isSelectionChangedRegistered)
            {
                _isSelectionChangedRegistered = false;
                _selectionService.SelectionChangedEvent -= SelectionService_SelectionChanged;
            }
        }
    }
}

/*
 * Connects the object interaction window's buttons to the state handler and the selection
 * mediator, and pushes each state change back to the window controller. Initialization goes
 * through the handler: Initialize asks the handler, which calls back StartInitialization. That
 * call runs the base setup, subscribes to StateChanged, links the controller to this mediator and
 * reports completion, which can trigger the handler's first state change. SetGuiActions builds the
 * action object: selection-mode and manipulation-tab presses go to the handler, and select-all,
 * deselect-all and invert go to the selection mediator.
 */
using System.Collections.Generic;
using CalriNia.ARES.GlobalGUI.MultiPanelWindow;
using CalriNia.ARES.Systems.ObjectInteraction.Manipulation;
using CalriNia.ARES.Systems.ObjectInteraction.Selection;
using CalriNia.ARES.Systems.SceneManagement;
using CalriNia.ARES.Systems.UserActionsHistory;
using CalriNia.VeldeLin.Core.GUI;
using CalriNia.VeldeLin.Core.Mediators;
using CalriNia.VeldeLin.Definitions.ObjectInteractionService;
using JetBrains.Annotations;
using UnityEngine;
using SelectionModes = CalriNia.VeldeLin.Definitions.ObjectInteractionService.SelectionService.SelectionModes;

namespace CalriNia.ARES.Systems.ObjectInteraction
{
    public class ObjectInteractionMediator : MultiPanelWindowHandler<ObjectInteractionMode>,
        IStateManageableMediator
    {
        [SerializeField]
        private List<ObjectInteractionGUIContainer> _GUIContainers = new List<ObjectInteractionGUIContainer>();

        [SerializeField]
        private List<ObjectInteractionPanelModeContainer> _panelContainers =
            new List<ObjectInteractionPanelModeContainer>();

        public ObjectInteractionStateHandler _interactionStateHandler;

        [SerializeField]
        private SelectionPanelMediator _selectionPanelMediator;

        [SerializeField]
        private SceneManagementMediator _sceneManagementMediator;

        private ObjectInteractionActions _objectInteractionGuiActions;

        /// <summary>
        /// ConvertAll builds a new list on every read, so changes to the returned list do not reach
        /// the serialized list.
        /// </summary>
        protected override List<MultiPanelWindowGUIContainer<ObjectInteractionMode>> GUIContainers =>
            _GUIContainers.ConvertAll<MultiPanelWindowGUIContainer<ObjectInteractionMode>>(
                container => container);

        protected override List<BasePanelModeContainer<ObjectInteractionMode>> PanelContainers =>
            _panelContainers.ConvertAll<BasePanelModeContainer<ObjectInteractionMode>>(
                container => container);

        public SelectionModel SelectionModel => _interactionStateHandler.SelectionModel;
        public UndoRedoMediator UndoRedoMediator => _undoRedoMediator;
        public ObjectInteractionActions ObjectInteractionGuiActions => _objectInteractionGuiActions;
        public ObjectInteractionMode PanelMode => CurrentPanelMode;
        public ObjectInteractionController InteractionController => ElementController as ObjectInteractionController;

        public override CalriNiaGUIActions SetGuiActions()
        {
            ObjectInteractionActions guiActions = new ObjectInteractionActions
            {
                CloseGUI = Gui_GuiClosed,
                BodyCreated = Gui_BodyCreated,
                ModeChanged = Gui_ModeChanged,
                SetGUIEnable = Gui_GuiEnabled
            };

            // AllSelected, AllDeselected and InvertSelection are plain delegate fields that are
            // still null at this point, so each += leaves exactly the one handler.
            guiActions.SelectionModeChanged += Gui_SelectionModeButtonPressed;
            guiActions.ManipulationModeChanged += Gui_ManipulationButtonPressed;
            guiActions.AllSelected += Gui_AllSelected;
            guiActions.AllDeselected += Gui_AllDeselected;
            guiActions.InvertSelection += Gui_InvertSelection;

            // Kept so the controller can reach the same actions through its
            // ObjectInteractionGuiActions property.
            _objectInteractionGuiActions = guiActions;
            return guiActions;
        }


        public override void Initialize() => _interactionStateHandler.RequestInitialization(this);


        public void StartInitialization()
        {
            base.Initialize();

            // Subscribing before reporting completion matters: if this mediator is the last one
            // pending, the handler raises StateChanged inside UpdateInitializationFinished, and
            // this subscription receives it.
            _interactionStateHandler.StateChanged += InteractionStateHandler_StateChanged;
            // ObjectInteractionController.ObjectInteractionGuiActions reads through this field, so
            // that property cannot be used until this assignment.
            InteractionController.InteractionMediator = this;
            _interactionStateHandler.UpdateInitializationFinished(this);
        }

        private void Gui_AllDeselected()
        {
            _selectionPanelMediator.DeselectAll();
        }

        private void Gui_AllSelected()
        {
            _selectionPanelMediator.SelectAll();
        }

        private void Gui_InvertSelection()
        {
            _selectionPanelMediator.InvertSelection();
        }

        private void InteractionStateHandler_StateChanged(ObjectInteractionState newState) =>
            InteractionController?.UpdateState(newState);
        private void Gui_SelectionModeButtonPressed(SelectionModes newSelectionMode) =>
            ChangeToSelectionMode(newSelectionMode);

        private void ChangeToSelectionMode(SelectionModes newSelectionMode) =>
            _interactionStateHandler.ChangeToSelectionMode(newSelectionMode);

        private void Gui_ManipulationButtonPressed(int newManipulationMode) =>
            ChangeToManipulationMode(newManipulationMode);

        private void ChangeToManipulationMode(int newManipulationMode) =>
            _interactionStateHandler.ChangeToManipulationMode(newManipulationMode);

        public override void OpenGUI()
        {
            base.OpenGUI();
            ObjectInteractionState state = _interactionStateHandler.CurrentState;
            InteractionController?.UpdateState(state);

            // Re-applies the saved manipulation tab. The index is cleared to -1 first so that
            // ChangeToManipulationMode sees a different index and selects the tab instead of
            // toggling it off. Example: a saved 4 is set to -1, then ChangeToManipulationMode(4)
            // finds -1 != 4 and reselects tab 4. A saved -1 takes the toggle-off path.
            if (state.State == InteractionState.ManipulationTabSelected)
            {
                int currentManipulationTabIndex = _interactionStateHandler.ManipulationModel.ManipulationToolTabIndex;
                _interactionStateHandler.ManipulationModel.ManipulationToolTabIndex = -1;
                _interactionStateHandler.ChangeToManipulationMode(currentManipulationTabIndex);
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            _interactionStateHandler.StateChanged -= InteractionStateHandler_StateChanged;
        }

        public override void CloseGUI()
        {
            // The selection tool is updated only when the window closes from the selection tab;
            // other states close without touching it.
            if (_interactionStateHandler.CurrentState.State == InteractionState.SelectionTabSelected)
            {
                _selectionPanelMediator.UpdateSelectionToolWhileClosingWindow();
            }

            IsOpen = false;
            ClosePanel();
            ((IGuiController)ElementController).CloseGui();
        }
    }
}

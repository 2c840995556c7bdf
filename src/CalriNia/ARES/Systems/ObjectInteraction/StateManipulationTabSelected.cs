/*
 * Defines the state entered when a manipulation tab is chosen. The chosen index lives in the
 * manipulation model, and -1 means no tab. Its overrides select that tab in the panel and the
 * mediator, remove the selection widget controller, and light the matching quick-access tool
 * button. The index constants tie the tab indices to those buttons.
 */
using CalriNia.ARES.Systems.ObjectInteraction.Manipulation;
using CalriNia.ARES.Systems.ObjectInteraction.Selection;
using CalriNia.ARES.Systems.QuickAccess;

namespace CalriNia.ARES.Systems.ObjectInteraction
{
    public class StateManipulationTabSelected : ObjectInteractionState
    {
        public override InteractionState State => InteractionState.ManipulationTabSelected;
        /// <summary>
        /// Tab indices as stored in ManipulationToolTabIndex; each maps to one quick-access button
        /// below.
        /// </summary>
        private const int MANIPULATION_TAPTOPLACE_INDEX = 0;
        private const int MANIPULATION_GRAB_INDEX = 1;
        private const int MANIPULATION_BOUNDINGBOX_INDEX = 2;
        private const int MANIPULATION_SCALE_INDEX = 3;
        private const int MANIPULATION_ROTATE_INDEX = 4;
        private const int MANIPULATION_MOVE_INDEX = 5;
        public StateManipulationTabSelected(ObjectInteractionStateHandler stateHandler) : base(stateHandler)
        {
        }
        
        public override void ApplyState(ObjectInteractionPanel panel)
        {
            panel.DeselectAllSelectionTabs();
            int tabIndex = Info.ManipulationModel.ManipulationToolTabIndex;
            // -1 means no tab is stored, so nothing is marked selected after the selection tabs
            // are cleared.
            if (tabIndex != -1)
            {
                panel.SetManipulationTabSelected(tabIndex);
            }
        }
        
        public override void ApplyState(ManipulationPanelMediator mediator)
        {
            int tabIndex = Info.ManipulationModel.ManipulationToolTabIndex;
            if (tabIndex != -1)
            {
                mediator.SetManipulationMode(tabIndex);
            }
        }
        
        public override void ApplyState(SelectionGuiController controller)
        {
            controller.DestroyWidgetController();
        }
        
        
        
        public override void ApplyState(QuickAccessMenu menu)
        {
            // As in the Initialized state, the manipulation and deselect-all buttons follow
            // HasSelection. Here the selection buttons are only unpressed, not re-enabled.
            if (HasSelection)
            {
                menu.EnableDisableManipulationButtons(true);
                menu.SetDeselectAllButtonEnable(true);
            }
            else
            {
                menu.EnableDisableManipulationButtons(false);
                menu.SetDeselectAllButtonEnable(false);
            }
            menu.DeselectSelectionButtons();
            
            ActivateOrDeactivateSelectedManipulationTab(menu);
            menu.SetUndoButtonEnableState();
        }

        
        private void ActivateOrDeactivateSelectedManipulationTab(QuickAccessMenu menu)
        {
            // Each button is switched on only when the stored index equals its constant, so at
            // most one is on. An index of -1 or above 5 turns all six off. Example: index 4 lights
            // only the rotate button.
            var manipulationIndex = Info.ManipulationModel.ManipulationToolTabIndex;
            
            bool isMoveToolOn = manipulationIndex == MANIPULATION_MOVE_INDEX;
            bool isRotateToolOn = manipulationIndex == MANIPULATION_ROTATE_INDEX;
            bool isScaleToolOn = manipulationIndex == MANIPULATION_SCALE_INDEX;
            bool isGrabToolOn = manipulationIndex == MANIPULATION_GRAB_INDEX;
            bool isBoundingBoxToolOn = manipulationIndex == MANIPULATION_BOUNDINGBOX_INDEX;
            bool isTapAndPlaceToolOn = manipulationIndex == MANIPULATION_TAPTOPLACE_INDEX;
            
            menu.SetMoveButtonOn(isMoveToolOn);
            menu.SetRotateButtonOn(isRotateToolOn);
            menu.SetScaleButtonOn(isScaleToolOn);
            menu.SetGrabButtonOn(isGrabToolOn);
            menu.SetBoundingBoxButtonOn(isBoundingBoxToolOn);
            menu.SetTapToPlaceButtonOn(isTapAndPlaceToolOn);
        }
    }
}

/*
 * Configures each interface part for the Selected state, with one ApplyState overload per part.
 * Headers are turned on, all tabs and tool buttons are deselected and widgets are destroyed. Reset
 * and quick-access buttons are enabled only while something is selected.
 */
using CalriNia.ARES.Systems.ObjectInteraction.Manipulation;
using CalriNia.ARES.Systems.ObjectInteraction.Selection;
using CalriNia.ARES.Systems.QuickAccess;
using CalriNia.VeldeLin.Definitions.ObjectInteractionService.SelectionService;


namespace CalriNia.ARES.Systems.ObjectInteraction
{
    public class StateSelected : ObjectInteractionState
    {
        public override InteractionState State => InteractionState.Selected;
        

        public StateSelected(ObjectInteractionStateHandler stateHandler) : base(stateHandler)
        {
        }

        public override void ApplyState(ObjectInteractionPanel panel)
        {
            // Unlike the other overloads here, this one tolerates a null argument.
            if (panel == null)
            {
                return;
            }
            
            if (Info.SelectionModel.HasSelection)
            {
                panel.EnableResetAllButton();
            }
            else
            {
                panel.DisableResetSelectionButton();
            }

            panel.ActivateSelectionHeader();
            panel.ActivateManipulationHeader();
            panel.DeselectAllSelectionTabs();
            panel.DeselectAllManipulationTabs();
        }
        
        public override void ApplyState(ManipulationGuiController controller)
        {
            // Widgets are destroyed only when the model counts at least one.
            if (Info.ManipulationModel.WidgetCount > 0)
            {
                controller.DestroyAllWidgets();
            }
        }

        public override void ApplyState(SelectionGuiController controller)
        {
            controller.DestroyWidgetController();
        }

        /// <summary>
        /// Keeps the selection tool toggle usable while hiding the tool panel and both smart
        /// panels.
        /// </summary>
        public override void ApplyState(SelectionPanel panel)
        {
            panel.EnableSelectionToolToggle();
            panel.HideSelectionToolPanel();
            panel.HideSmartBubbleUpPanel();
            panel.HideSmartSuggestionPanel();
        }

        public override void ApplyState(QuickAccessMenu quickAccessMenu)
        {
            // Manipulation and deselect-all buttons follow the selection; the deselect and undo
            // updates below run in both cases.
            if (HasSelection)
            {
                quickAccessMenu.EnableDisableManipulationButtons(true);
                quickAccessMenu.SetDeselectAllButtonEnable(true);
            }
            else
            {
                quickAccessMenu.EnableDisableManipulationButtons(false);
                quickAccessMenu.SetDeselectAllButtonEnable(false);
            }

            quickAccessMenu.DeselectSelectionButtons();
            quickAccessMenu.SetUndoButtonEnableState();
            quickAccessMenu.DeselectManipulationButtons();
        }
    }
}

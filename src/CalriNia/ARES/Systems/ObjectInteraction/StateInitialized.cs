/*
 * Defines the Initialized state, which the handler enters once scene models are confirmed or when
 * an active tool is turned off with nothing selected. Its ApplyState overrides put each target
 * back to its defaults. The selection mediator gets no mode, and the manipulation mediator gets
 * index-0 settings with an empty object list. Widgets are removed and tool panels hidden, while
 * headers and quick-access buttons are enabled according to whether anything is selected.
 */
using System.Collections.Generic;
using System.Linq;
using CalriNia.ARES.Systems.ObjectInteraction.Manipulation;
using CalriNia.ARES.Systems.ObjectInteraction.Selection;
using CalriNia.ARES.Systems.QuickAccess;
using CalriNia.VeldeLin.Definitions.ObjectInteractionService;
using ObjectInteractionMode = CalriNia.VeldeLin.Definitions.ObjectInteractionService.ObjectInteractionMode;
using SelectionModes = CalriNia.VeldeLin.Definitions.ObjectInteractionService.SelectionService.SelectionModes;
using ManipulationObjectInformation = CalriNia.VeldeLin.Definitions.ObjectInteractionService.ManipulationService.ManipulationObjectInformation;
using LockAxes = CalriNia.VeldeLin.Definitions.ObjectInteractionService.ManipulationService.LockAxes;

namespace CalriNia.ARES.Systems.ObjectInteraction
{
    public class StateInitialized : ObjectInteractionState
    {
        public override InteractionState State => InteractionState.Initialized;

        public StateInitialized(ObjectInteractionStateHandler stateHandler) : base(stateHandler)
        {
        }

        public override void ApplyState(SelectionPanelMediator selectionMediator)
        {
            // Selection returns to no mode, with the suggestion threshold and the tool both at
            // index 0.
            selectionMediator.SetSelectionMode(SelectionModes.NoSelection);
            selectionMediator.UpdateSuggestionThreshold(0);
            selectionMediator.UpdateSelectionTool(0);
        }
        
        public override void ApplyState(ManipulationPanelMediator mediator)
        {
            mediator.SetManipulationMode(2);
            // Cleared to -1 so that the next ChangeToManipulationMode call with any real index
            // selects that tab rather than toggling it off.
            Info.ManipulationModel.ManipulationToolTabIndex = -1;
            mediator.SetObjectsToManipulate(new List<ManipulationObjectInformation>());
            mediator.UpdateMultipleObjectsManipulationType(0);
            mediator.UpdateBoundsType(0);
            mediator.UpdateReferencePosition(0);
            mediator.UpdateReferenceSpace(1);
            mediator.UpdateLockedAxes(default(LockAxes));
            mediator.UpdateConstraint(0);
            mediator.UpdateSnappingMode(0);
            mediator.UpdateSnappingReference(0);
            mediator.UpdateMoveStep(0);
            mediator.UpdateStepwiseRotationStep(0);
            mediator.UpdateStepwiseScaleStep(0);

            mediator.UpdateTapToPlaceRotationMode(0);
            mediator.UpdateFixedMoveStep(0);
            mediator.UpdateFixedRotateStep(0);
            mediator.UpdateFixedScaleStep(0);
            // IndexOf returns -1 when 1f is not among the configured scales, and Mathf.Max turns
            // that into 0. Example: scales {0.5, 1, 2} give 1, and {0.5, 2} give 0.
            int indexOfDefaultScale =
                mediator.Services.LocalizedServiceConfig.ApplyScales.ToList().IndexOf(1f);
            mediator.UpdateApplyScaleStep(UnityEngine.Mathf.Max(indexOfDefaultScale, 0));
            mediator.UpdateFixedMoveAxis(UnityEngine.Animations.Axis.X);
            mediator.UpdateFixedRotationAxis(UnityEngine.Animations.Axis.X);
            mediator.UpdateUnitSystem();
            mediator.UpdateGui();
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
            // The selection widget controller is destroyed unconditionally, unlike the
            // manipulation widgets above.
            controller.DestroyWidgetController();
        }

        public override void ApplyState(ObjectInteractionPanel panel)
        {
            panel.DeselectAllSelectionTabs();
            panel.ActivateSelectionHeader();
            panel.EnableSelectAllButton();
            panel.EnableOrDisableInvertSelectionButton(true);
            // With a selection, the reset button and the manipulation header are offered; without
            // one, both are turned off.
            if (HasSelection)
            {
                panel.EnableResetAllButton();
                panel.ActivateManipulationHeader();
            }
            else
            {
                panel.DisableResetSelectionButton();
                panel.DeactivateManipulationHeader();
            }
        }
        
        public override void ApplyState(SelectionPanel panel)
        {
            // All three selection sub-panels are hidden, since no selection tool is active in this
            // state.
            panel.HideSelectionToolPanel();
            panel.HideSmartBubbleUpPanel();
            panel.HideSmartSuggestionPanel();
        }

        public override void ApplyState(QuickAccessMenu quickAccessMenu)
        {
            quickAccessMenu.EnableDisableSelectionButtons(true);
            quickAccessMenu.DeselectSelectionButtons();
            // The manipulation and deselect-all buttons follow HasSelection. The selection buttons
            // are always enabled, and none are left pressed.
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
            quickAccessMenu.SetUndoButtonEnableState();
        }
    }
}

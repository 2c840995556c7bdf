/*
 * Returns every interaction component to its starting state. The selection mediator gets the
 * Unknown mode with its threshold and tool at zero, and the manipulation mediator gets its default
 * settings and an empty object list. Widgets are destroyed, and panels and quick-access buttons
 * are hidden or disabled whatever the selection.
 */
using System.Collections.Generic;
using System.Linq;
using CalriNia.ARES.Systems.ObjectInteraction.Manipulation;
using CalriNia.ARES.Systems.ObjectInteraction.Selection;
using CalriNia.ARES.Systems.QuickAccess;
using CalriNia.VeldeLin.Definitions.ObjectInteractionService.ManipulationService;
using CalriNia.VeldeLin.Definitions.ObjectInteractionService.SelectionService;
using UnityEngine;
using UnityEngine.Animations;

namespace CalriNia.ARES.Systems.ObjectInteraction
{
    public class StateUninitialized : ObjectInteractionState
    {
        public override InteractionState State => InteractionState.Uninitialized;
        

        public StateUninitialized(ObjectInteractionStateHandler stateHandler) : base(stateHandler)
        {
        }

        public override void ApplyState(SelectionPanelMediator selectionMediator)
        {
            selectionMediator.SetSelectionMode(SelectionModes.Unknown, true);
            selectionMediator.UpdateSuggestionThreshold(0);
            selectionMediator.UpdateSelectionTool(0, true);
        }

        public override void ApplyState(ManipulationPanelMediator mediator)
        {
            mediator.SetManipulationMode(2, true);
            // The tool tab index is written on the model directly, not through the mediator.
            Info.ManipulationModel.ManipulationToolTabIndex = -1;
            mediator.SetObjectsToManipulate(new List<ManipulationObjectInformation>());

            mediator.UpdateMultipleObjectsManipulationType(0);
            mediator.UpdateBoundsType(0);
            mediator.UpdateReferencePosition(0);
            mediator.UpdateReferenceSpace(1);
            mediator.UpdateLockedAxes(LockAxes.None);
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
            // Finds the position of the scale 1.0 in the configured list by exact float equality.
            // IndexOf returns -1 when it is missing, and Mathf.Max clamps that to 0. Example:
            // scales 0.5, 1 and 2 give index 1, while 0.5 and 2 give 0.
            var index = mediator.Services.LocalizedServiceConfig.ApplyScales.ToList().IndexOf(1.0f);
            mediator.UpdateApplyScaleStep(Mathf.Max(index, 0));
            mediator.UpdateFixedMoveAxis(Axis.X);
            mediator.UpdateFixedRotationAxis(Axis.X);
            // The unit system and GUI refresh run after every setting above has been written.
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
             controller.DestroyWidgetController();
        }

        /// <summary>
        /// Disables every selection and reset control, including select-all and invert selection,
        /// which the other states shown leave alone.
        /// </summary>
        public override void ApplyState(ObjectInteractionPanel panel)
        {
            panel.DeselectAllSelectionTabs();
            panel.DisableResetSelectionButton();
            panel.DeactivateSelectionHeader();
            panel.DeactivateManipulationHeader();
            panel.DisableSelectAllButton();
            panel.EnableOrDisableInvertSelectionButton(false);
        }

        public override void ApplyState(SelectionPanel panel)
        {
            panel.HideSelectionToolPanel();
            panel.HideSmartBubbleUpPanel();
            panel.HideSmartSuggestionPanel();
        }

        /// <summary>
        /// Disables the deselect-all, selection and manipulation buttons outright instead of
        /// following the selection as the other states do.
        /// </summary>
        public override void ApplyState(QuickAccessMenu quickAccessMenu)
        {
            quickAccessMenu.SetDeselectAllButtonEnable(false);
            quickAccessMenu.EnableDisableSelectionButtons(false);
            quickAccessMenu.EnableDisableManipulationButtons(false);
            quickAccessMenu.EnableDisableViewDistanceSavedState();
            quickAccessMenu.SetUndoButtonEnableState();
        }
    }
}

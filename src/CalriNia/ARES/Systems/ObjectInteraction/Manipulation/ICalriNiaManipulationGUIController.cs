/*
 * Manipulation panel contract driven by a ManipulationModel. One call builds the GUI from the
 * current state, and most Update calls take the same model object, each naming the single setting
 * it refreshes. The remaining calls switch widgets with a plain flag, pass in the app world
 * Transform, and reset the buttons.
 */
using CalriNia.ARES.GlobalGUI.MultiPanelWindow;
using UnityEngine;

namespace CalriNia.ARES.Systems.ObjectInteraction.Manipulation
{
    public interface ICalriNiaManipulationGUIController : IPanelController
    {
        //This interface is used to convert the function calls to Agave.
        //Do not allow properties or heavily used functions in this interface.

        //Agave functions
        void InitializeGUIWithCurrentState(ManipulationModel manipulationGuiModel);
        /// <summary>
        /// Takes the whole model like the narrower Update calls below; its name does not tie it to
        /// any one setting.
        /// </summary>
        void UpdateGui(ManipulationModel state);
        /// <summary>
        /// Takes a plain flag, not the model.
        /// </summary>
        void SetWidgetsEnabled(bool widgetsEnabled);
        void UpdateFixedRotateStep(ManipulationModel state);
        void UpdateFixedMoveAxis(ManipulationModel state);
        void UpdateFixedRotateAxis(ManipulationModel state);
        void UpdateFixedMoveStep(ManipulationModel state);
        void UpdateFixedScaleStep(ManipulationModel state);
        void UpdateApplyScaleStep(ManipulationModel state);
        void UpdateObjectsToManipulate(ManipulationModel state);
        void UpdateMultipleObjectsBehavior(ManipulationModel state);
        void UpdateReferenceSpace(ManipulationModel state);
        void UpdateBoundsType(ManipulationModel state);
        void UpdateReferenceTransform(ManipulationModel state);
        /// <summary>
        /// The only update with a second argument, requiresGui, next to the model.
        /// </summary>
        void UpdateTool(ManipulationModel state, bool requiresGui);
        void UpdateLockAxes(ManipulationModel state);
        void UpdateConstraints(ManipulationModel state);
        void UpdateSnappingType(ManipulationModel state);
        void UpdateSnappingReference(ManipulationModel state);
        void UpdateMoveStep(ManipulationModel state);
        void UpdateRotationStep(ManipulationModel state);
        void UpdateScaleStep(ManipulationModel state);
        void UpdateTapToPlaceRotation(ManipulationModel state);
        /// <summary>
        /// Takes a Transform instead of the model, unlike the other updates.
        /// </summary>
        void UpdateAppWorld(Transform appWorld);
        /// <summary>
        /// Takes no arguments at all.
        /// </summary>
        void ResetButtonDings();
    }
}

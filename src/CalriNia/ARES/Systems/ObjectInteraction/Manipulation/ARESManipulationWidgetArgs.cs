/*
 * Carries the arguments a manipulation widget needs: the base pose, input and target data, the GUI
 * callbacks, and a WidgetInfo.
 */
using System.Collections.Generic;
using CalriNia.VeldeLin.Definitions.InputService;
using CalriNia.VeldeLin.Definitions.ObjectInteractionService.ManipulationService;
using UnityEngine;

namespace CalriNia.ARES.Systems.ObjectInteraction.Manipulation
{
    internal class ARESManipulationWidgetArgs : BaseManipulationWidgetArgs
    {
        #region Fields

        /// <summary>
        /// Read by ARESManipulationWidget.Initialize to forward manipulation events.
        /// </summary>
        internal ManipulationGUIActions GUIActions;

        /// <summary>
        /// Not set by the constructor, so it must be assigned before ManipulationModel or AddWidget
        /// reads it.
        /// </summary>
        public WidgetInfo WidgetInfo;
       
        #endregion

        #region Properties

        public ManipulationModel ManipulationModel
        {
            get { return WidgetInfo.ManipulationModel; }
        }

        #endregion

        #region Constructors

        internal ARESManipulationWidgetArgs(Vector3 position, Quaternion rotation, ICalriNiaInteractionPointerInputHandler[] inputHandlers, List<ManipulationObjectInformation> relatedManipulationObjects, ReferencePosition referencePosition, ManipulationGUIActions guiActions) : base(position, rotation, inputHandlers, relatedManipulationObjects, referencePosition)
        {
            GUIActions = guiActions;
        }

        #endregion
    }
}

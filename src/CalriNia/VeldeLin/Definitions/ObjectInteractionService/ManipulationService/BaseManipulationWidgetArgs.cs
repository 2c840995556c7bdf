/*
 * Bundles the data a BaseManipulationWidget receives in AddWidget and Initialize: starting pose,
 * input handlers, related objects and a reference position. The fields are public and can be
 * changed after construction. The list and the array are kept as the same references the caller
 * passed.
 */
using CalriNia.VeldeLin.Definitions.InputService;
using System.Collections.Generic;
using UnityEngine;

namespace CalriNia.VeldeLin.Definitions.ObjectInteractionService.ManipulationService
{
    public class BaseManipulationWidgetArgs
    {
        public Vector3 Position;
        public Quaternion Rotation;
        public ICalriNiaInteractionPointerInputHandler[] InputHandlers;
        public List<ManipulationObjectInformation> RelatedManipulationObjects;
        public ReferencePosition ReferencePosition;

        public BaseManipulationWidgetArgs(Vector3 position, Quaternion rotation, ICalriNiaInteractionPointerInputHandler[] inputHandlers, List<ManipulationObjectInformation> relatedManipulationObjects, ReferencePosition referencePosition)
        {
            Position = position;
            Rotation = rotation;
            InputHandlers = inputHandlers;
            RelatedManipulationObjects = relatedManipulationObjects;
            ReferencePosition = referencePosition;
        }
    }
}

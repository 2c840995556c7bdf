/*
 * Bundle describing one manipulation request: the widget, the manipulated objects, and the
 * settings for reference space, bounds, axis locks, tool, constraint and tap-to-place rotation.
 * Every property is get-only and set once by the constructor. The object list is stored by
 * reference, however, so its contents can still change, and copies of the struct share that same
 * list.
 */
using System.Collections.Generic;

namespace CalriNia.VeldeLin.Definitions.ObjectInteractionService.ManipulationService
{
    public struct ManipulationArgs
    {
        public BaseManipulationWidget Widget { get; }
        public List<ManipulationObjectInformation> ManipulatedObjects { get; }
        public MultipleObjectBehaviorType MultipleObjectBehaviorType { get; }
        public ReferenceSpace ReferenceSpace { get; }
        public BoundsType BoundsType { get; }
        public ReferencePosition ReferencePosition { get; }
        public BaseManipulationToolConfiguration ToolConfiguration { get; }
        public LockAxes LockedAxes { get; }
        public BaseManipulationConstraintConfiguration ConstraintConfiguration { get; }
        public TapToPlaceRotation TapToPlaceRotation { get; }
        public ConstraintArgs ConstraintArgs { get; }

        /// <summary>
        /// Note the parameter order: constraintArgs comes before tapToPlaceRotation, the reverse of
        /// the property order, so callers passing arguments by position must follow this signature
        /// rather than the property list.
        /// </summary>
        public ManipulationArgs(BaseManipulationWidget widget, List<ManipulationObjectInformation> manipulatedObjects, MultipleObjectBehaviorType multipleObjectBehaviorType, ReferenceSpace referenceSpace, BoundsType boundsType, ReferencePosition referencePosition, BaseManipulationToolConfiguration toolConfiguration, LockAxes lockedAxes, BaseManipulationConstraintConfiguration constraintConfiguration, ConstraintArgs constraintArgs, TapToPlaceRotation tapToPlaceRotation)
        {
            Widget = widget;
            ManipulatedObjects = manipulatedObjects;
            MultipleObjectBehaviorType = multipleObjectBehaviorType;
            ReferenceSpace = referenceSpace;
            BoundsType = boundsType;
            ReferencePosition = referencePosition;
            ToolConfiguration = toolConfiguration;
            LockedAxes = lockedAxes;
            ConstraintConfiguration = constraintConfiguration;
            ConstraintArgs = constraintArgs;
            TapToPlaceRotation = tapToPlaceRotation;
        }
    }
}

using CalriNia.VeldeLin.Definitions.ObjectInteractionService.ManipulationService;
using UnityEngine;

namespace CalriNia.ARES.Systems.ObjectInteraction.Manipulation
{
    /// <summary>
    /// Constraint Configuration for step-wise constraints.
    /// </summary>
    public class StepwiseConstraintArgs : ConstraintArgs
    {
        /// <summary>
        /// The movement step being applied.
        /// </summary>
        public float MoveStep;

        /// <summary>
        /// The applied rotation step.
        /// </summary>
        public float RotateStep;

        /// <summary>
        /// The applied scaling step.
        /// </summary>
        public float ScaleStep;

        /// <summary>
        /// Constructs <see cref="StepwiseConstraintArgs"/> with the given steps.
        /// </summary>
        /// <param name="moveStep"> The Movement step.</param>
        /// <param name="rotateStep"> The Rotation step.</param>
        /// <param name="scaleStep"> The scale step.</param>
        public StepwiseConstraintArgs(float moveStep, float rotateStep, float scaleStep)
        {
            // Stored unchecked. A zero step makes StepwiseConstraint return zero for that kind of
            // manipulation. A negative step still rounds to multiples of its size.
            MoveStep = moveStep;
            RotateStep = rotateStep;
            ScaleStep = scaleStep;
        }
    }
}

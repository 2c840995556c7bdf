using System;
using CalriNia.VeldeLin.Definitions.ObjectInteractionService.ManipulationService;
using CalriNia.Services.ManipulationService;
using UnityEngine;

namespace CalriNia.ARES.Systems.ObjectInteraction.Manipulation
{
    /// <summary>
    /// Constrains manipulations within a step-like function.
    /// </summary>
    public class StepwiseConstraint : BaseManipulationConstraint
    {
        /// <summary>
        /// Set only in the constructor. They stay zero when the args have the wrong type, and a
        /// zero step makes every constrained result zero.
        /// </summary>
        private readonly float _moveStep;
        private readonly float _rotationStep;
        private readonly float _scaleStep;

        /// <inheritdoc cref="BaseManipulationConstraint(CalriNia.VeldeLin.Definitions.ObjectInteractionService.ManipulationService.ConstraintArgs)"/>
        public StepwiseConstraint(ConstraintArgs args) : base(args)
        {
            var stepwiseArgs = (args as StepwiseConstraintArgs);
            if (stepwiseArgs == null)
            {
                Debug.LogWarning("Wrong args type");
                return;
            }
            _moveStep = stepwiseArgs.MoveStep;
            _rotationStep = stepwiseArgs.RotateStep;
            _scaleStep = stepwiseArgs.ScaleStep;
        }

        /// <inheritdoc cref="BaseManipulationConstraint.ConstraintArgsType"/>
        public override Type ConstraintArgsType => typeof(StepwiseConstraintArgs);

        /// <summary>
        /// Running totals kept for the lifetime of this instance. The movement and rotation methods
        /// return the snapped total, not a snapped per-call delta.
        /// </summary>
        private float _actuallyTotalMoved = 0;
        private float _actuallyTotalRotated = 0;
        private float _actuallyTotalScaled = 0;
        
        private Vector3 _actuallyMoved;
        private Vector3 _actuallyRotated;
        private Vector3 _actuallyScaled;

        /// <summary>
        /// Constraints by snapping on a step wise function.
        /// </summary>
        /// <param name="movement"> The movement the manipulation would have incured.</param>
        /// <returns> Movement snapped to the configured steps </returns>
        public override float ConstrainMovement(float movement)
        {
            // The tools pass the offset from the start of the manipulation, so it is taken as the
            // total. Example: step 0.5 and offsets 0.2, 0.4, 0.6 return 0, 0.5, 0.5.
            _actuallyTotalMoved = movement;
            return RoundToNearestStep(_actuallyTotalMoved, _moveStep);
        }
        
        /// <summary>
        /// Constraints by snapping on a step wise function.
        /// </summary>
        /// <param name="rotation"> The rotation the manipulation would have incured.</param>
        /// <returns> Rotation snapped to the configured steps.</returns>
        public override float ConstrainRotation(float rotation)
        {
            _actuallyTotalRotated = rotation;
            return RoundToNearestStep(_actuallyTotalRotated, _rotationStep);
        }

        /// <summary>
        /// Constraints by snapping on a step wise function.
        /// </summary>
        /// <param name="scaleFactor"> The scaling the manipulation would have incured.</param>
        /// <returns> Scaling snapped to the configured steps. </returns>
        public override float ConstrainScaling(float scaleFactor)
        {
            // Scale is not accumulated; the factor itself is snapped. Example: step 0.25 turns 1.1
            // into 1.0 and 1.13 into 1.25.
            return RoundToNearestStep(scaleFactor, _scaleStep);
        }
        
        /// <summary>
        /// Constraints by snapping on a step wise function.
        /// </summary>
        /// <param name="movement"> The movement the manipulation would have incured.</param>
        /// <returns> Movement snapped to the configured steps </returns>
        public override Vector3 ConstrainMovement(Vector3 movement)
        {
            // Each component of the offset from the start is snapped on its own.
            _actuallyMoved = movement;
            return RoundToNearestStep(_actuallyMoved, _moveStep);
        }
        
        /// <summary>
        /// Constraints by snapping on a step wise function.
        /// </summary>
        /// <param name="rotation"> The rotation the manipulation would have incured.</param>
        /// <returns> Rotation snapped to the configured steps.</returns>
        public override Vector3 ConstrainRotation(Vector3 rotation)
        {
            _actuallyRotated += rotation;
            return RoundToNearestStep(_actuallyRotated, _rotationStep);
        }

        /// <summary>
        /// Constraints by snapping on a step wise function.
        /// </summary>
        /// <param name="scaleFactor"> The scaling the manipulation would have incured.</param>
        /// <returns> Scaling snapped to the configured steps. </returns>
        public override Vector3 ConstrainScaling(Vector3 scaleFactor)
        {
            return RoundToNearestStep(scaleFactor , _scaleStep);
        }

        /// <summary>
        /// All three components use the same step, each rounded independently.
        /// </summary>
        private static Vector3 RoundToNearestStep(Vector3 input, float step)
        {
            return new Vector3(RoundToNearestStep(input.x, step), RoundToNearestStep(input.y, step), RoundToNearestStep(input.z, step));
        }
        private static float RoundToNearestStep(float input, float step)
        {
            // A step at or near zero returns 0 instead of dividing by zero. Mathf.Round sends
            // halves to the even integer, so with step 1 an input of 2.5 gives 2 and 3.5 gives 4.
            if (Mathf.Approximately(step, 0))
            {
                return 0;
            }
            return Mathf.Round(input / step) * step;
        }
    }
}

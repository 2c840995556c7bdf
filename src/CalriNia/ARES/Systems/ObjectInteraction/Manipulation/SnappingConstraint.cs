using System;
using CalriNia.VeldeLin.Definitions.ObjectInteractionService.ManipulationService;
using CalriNia.Services.ManipulationService;
using UnityEngine;

namespace CalriNia.ARES.Systems.ObjectInteraction.Manipulation
{
    /// <summary>
    /// Provides constraints for snapping to specified values.
    /// </summary>
    public class SnappingConstraint : BaseManipulationConstraint
    {
        /// <summary>
        /// These stay at their enum defaults when the args have the wrong type.
        /// </summary>
        private SnappingMode _snappingMode;
        private SnappingReference _snappingReference;

        /// <inheritdoc cref="BaseManipulationConstraint(CalriNia.VeldeLin.Definitions.ObjectInteractionService.ManipulationService.ConstraintArgs)"/>
        public SnappingConstraint(ConstraintArgs args) : base(args)
        {
            // A wrong args type logs and returns without throwing, so the constraint still exists
            // with default mode and reference.
            var snappingArgs = args as SnappingConstraintArgs;
            if (snappingArgs is null)
            {
                Debug.LogWarning("Wrong args type! Expected type SnappingConstraintArgs");
                return;
            }

            // Enum values are copied, so later changes to the args object do not reach this
            // constraint.
            _snappingMode = snappingArgs.SnappingMode;
            _snappingReference = snappingArgs.SnappingReference;
        }

        /// <inheritdoc cref="BaseManipulationConstraint.ConstraintArgsType"/>
        public override Type ConstraintArgsType => typeof(SnappingConstraintArgs);

        /// <summary>
        /// Snapping of movements is not supported.
        /// </summary>
        /// <param name="movement"> The Incoming Movement.</param>
        public override float ConstrainMovement(float movement)
        {
            // Every Constrain overload throws NotSupportedException. Mode and reference are
            // stored, but any call to constrain a value through this type raises the exception.
            throw new NotSupportedException();
        }

        /// <summary>
        /// Snapping of rotations is not supported.
        /// </summary>
        /// <param name="rotation"> The Incoming Rotation.</param>
        public override float ConstrainRotation(float rotation)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Snapping of scalings is not supported.
        /// </summary>
        /// <param name="scaleFactor">The Incoming Scaling.</param>
        public override float ConstrainScaling(float scaleFactor)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Snapping of movements is not supported.
        /// </summary>
        /// <param name="movement"> The Incoming Movement.</param>
        public override Vector3 ConstrainMovement(Vector3 movement)
        {
            // The vector overloads throw the same exception, so no input shape avoids it.
            throw new NotSupportedException();
        }

        /// <summary>
        /// Snapping of rotations is not supported.
        /// </summary>
        /// <param name="rotation"> The Incoming Rotation.</param>
        public override Vector3 ConstrainRotation(Vector3 rotation)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Snapping of scalings is not supported.
        /// </summary>
        /// <param name="scaleFactor">The Incoming Scaling.</param>
        public override Vector3 ConstrainScaling(Vector3 scaleFactor)
        {
            throw new NotSupportedException();
        }
    }
}

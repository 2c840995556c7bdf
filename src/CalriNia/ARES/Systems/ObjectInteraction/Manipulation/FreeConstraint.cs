using System;
using CalriNia.VeldeLin.Definitions.ObjectInteractionService.ManipulationService;
using CalriNia.Services.ManipulationService;
using UnityEngine;

namespace CalriNia.ARES.Systems.ObjectInteraction.Manipulation
{
    /// <summary>
    /// Provides unconstrained manipulations.
    /// </summary>
    public class FreeConstraint : BaseManipulationConstraint
    {
        /// <inheritdoc cref="BaseManipulationConstraint(CalriNia.VeldeLin.Definitions.ObjectInteractionService.ManipulationService.ConstraintArgs)"/>
        public FreeConstraint(ConstraintArgs args) : base(args)
        {
            // A wrong args type only logs a warning. Construction still succeeds because this
            // constraint reads nothing from its args.
            if (!(args is FreeConstraintArgs))
                Debug.LogWarning("Wrong args type! Expected type FreeConstraintArgs");
        }

        /// <inheritdoc cref="BaseManipulationConstraint.ConstraintArgsType"/>
        public override Type ConstraintArgsType => typeof(FreeConstraintArgs);

        /// <summary>
        /// Applies no constraint. Does not alter the input.
        /// </summary>
        /// <param name="movement"> Incoming movement.</param>
        /// <returns> The incoming movement.</returns>
        public override float ConstrainMovement(float movement)
        {
            // Every overload here is an identity. Movement, rotation and scale pass through
            // unchanged, as single values or as vectors.
            return movement;
        }
        
        /// <summary>
        /// Applies no constraint. Does not alter the input.
        /// </summary>
        /// <param name="rotation"> Incoming rotation.</param>
        /// <returns> The incoming rotation.</returns>
        public override float ConstrainRotation(float rotation)
        {
            return rotation;
        }
        
        /// <summary>
        /// Applies no constraint. Does not alter the input.
        /// </summary>
        /// <param name="scaleFactor"> Incoming scaling.</param>
        /// <returns> The incoming scaling.</returns>
        public override float ConstrainScaling(float scaleFactor)
        {
            // The factor is returned as given, including zero or negative values.
            return scaleFactor;
        }
        
        /// <summary>
        /// Applies no constraint. Does not alter the input.
        /// </summary>
        /// <param name="movement"> Incoming movement.</param>
        /// <returns> The incoming movement.</returns>
        public override Vector3 ConstrainMovement(Vector3 movement)
        {
            // Vector input is returned per component, unchanged, with no axis masking.
            return movement;
        }
        
        /// <summary>
        /// Applies no constraint. Does not alter the input.
        /// </summary>
        /// <param name="rotation"> Incoming rotation.</param>
        /// <returns> The incoming rotation.</returns>
        public override Vector3 ConstrainRotation(Vector3 rotation)
        {
            return rotation;
        }
        
        /// <summary>
        /// Applies no constraint. Does not alter the input.
        /// </summary>
        /// <param name="scaleFactor"> Incoming scaling.</param>
        /// <returns> The incoming scaling.</returns>
        public override Vector3 ConstrainScaling(Vector3 scaleFactor)
        {
            return scaleFactor;
        }
    }
}

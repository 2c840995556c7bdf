/*
 * Abstract base for manipulation constraints: subclasses map a requested movement, rotation or
 * scale factor, as a float or a per-axis Vector3, to the value they allow, and report the type of
 * arguments they take.
 */
using System;
using UnityEngine;
using CalriNia.VeldeLin.Definitions.ObjectInteractionService.ManipulationService;

namespace CalriNia.Services.ManipulationService
{
    public abstract class BaseManipulationConstraint : IManipulationConstraint
    {
        public abstract Type ConstraintArgsType { get; }

        public abstract float ConstrainMovement(float movement);
        public abstract float ConstrainRotation(float rotation);
        public abstract float ConstrainScaling(float scaleFactor);

        public abstract Vector3 ConstrainMovement(Vector3 movement);
        public abstract Vector3 ConstrainRotation(Vector3 rotation);
        public abstract Vector3 ConstrainScaling(Vector3 scaleFactor);

        /// <summary>
        /// The base keeps nothing from args; any use of them is left to the subclass constructor.
        /// </summary>
        protected BaseManipulationConstraint(ConstraintArgs args)
        {
        }
    }
}

/*
 * Constrains manipulation deltas: movement, rotation and scaling each have a float overload and a
 * Vector3 overload, and ConstraintArgsType reports a Type tied to the constraint.
 */
using System;
using UnityEngine;


namespace CalriNia.VeldeLin.Definitions.ObjectInteractionService.ManipulationService
{
    public interface IManipulationConstraint
    {
        Type ConstraintArgsType { get; }
        float ConstrainMovement(float movement);
        float ConstrainRotation(float rotation);
        float ConstrainScaling(float scaleFactor);
        
        Vector3 ConstrainMovement(Vector3 movement);
        Vector3 ConstrainRotation(Vector3 rotation);
        Vector3 ConstrainScaling(Vector3 scaleFactor);
    }
}

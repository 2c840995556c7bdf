/*
 * Carries the selected objects along with the input pose. Start records the input position and
 * rotation and each object's world position and rotation. Each update restores the objects, shifts
 * them by the constrained position change, then turns them by the constrained rotation change
 * about the current input position. End clears the snapshots.
 */
using System.Collections.Generic;
using CalriNia.VeldeLin.Definitions.ObjectInteractionService.ManipulationService;
using CalriNia.Services.ManipulationService;
using UnityEngine;

namespace CalriNia.ARES.Systems.ObjectInteraction.Manipulation
{
    public class TapToPlaceTool : BaseManipulationTool
    {
        private readonly Dictionary<ManipulationObjectInformation, Vector3> _originalPositions = new();
        private readonly Dictionary<ManipulationObjectInformation, Quaternion> _originalRotations = new();

        private Quaternion _startRotation;
        private Vector3 _startPosition;

        public TapToPlaceTool(BaseManipulationToolConfiguration configuration) : base(configuration)
        {
        }

        protected override bool ToolSpecificStartManipulation(ManipulationEventArgs args)
        {
            if (!base.ToolSpecificStartManipulation(args))
            {
                return false;
            }

            _startPosition = args.Position;
            _startRotation = args.Rotation;

            _originalRotations.Clear();
            _originalPositions.Clear();
            foreach (var manipulatedObject in ManipulatedObjects)
            {
                _originalRotations.Add(manipulatedObject, manipulatedObject.Transform.rotation);
                _originalPositions.Add(manipulatedObject, manipulatedObject.Transform.position);
            }

            return true;
        }

        protected override void UpdateToolSpecificManipulation(ManipulationEventArgs args)
        {
            var positionDelta = args.Position - _startPosition;
            // The angle from ToAngleAxis is negated below so the objects turn the same way the
            // input turned since start.
            var rotationDelta = _startRotation * Quaternion.Inverse(args.Rotation);

            rotationDelta.ToAngleAxis(out var rotationAngle, out var rotationAxis);
            float constrainedRotationAngle = Constraint.ConstrainRotation(-rotationAngle);
            var constrainedPositionDelta = Constraint.ConstrainMovement(positionDelta);

            foreach (var manipulatedObject in ManipulatedObjects)
            {

                // Example: an object at (1, 0, 0) with input moved from (0, 0, 0) to (0, 0, 2) is
                // placed at (1, 0, 2) before rotation.
                manipulatedObject.Transform.position = _originalPositions[manipulatedObject] + constrainedPositionDelta;
                manipulatedObject.Transform.rotation = _originalRotations[manipulatedObject];

                // The pivot is the live input position, not a stored origin, so objects swing
                // around where the input is now. Translation happens first, so the rotation acts
                // on the moved positions.
                manipulatedObject.Transform.RotateAround(args.Position, rotationAxis, constrainedRotationAngle);
            }
        }

        protected override void ToolSpecificEndManipulation()
        {
            base.ToolSpecificEndManipulation();


            // These run after the base cleanup so the next start begins with empty snapshots.
            _originalRotations.Clear();
            _originalPositions.Clear();
        }
    }
}

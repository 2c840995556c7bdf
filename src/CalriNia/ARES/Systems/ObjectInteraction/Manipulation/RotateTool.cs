/*
 * Rotates the selected objects by the constrained change in input rotation since start. Start
 * records the input rotation plus each object's world rotation and position. Each update restores
 * both and rotates about the per-object point in the base class's _origins, so the result depends
 * only on the current input. End clears the snapshots.
 */
using System.Collections.Generic;
using CalriNia.VeldeLin.Definitions.ObjectInteractionService.ManipulationService;
using CalriNia.Services.ManipulationService;
using UnityEngine;

namespace CalriNia.ARES.Systems.ObjectInteraction.Manipulation
{
    public class RotateTool : BaseManipulationTool
    {
        private Quaternion startRotation;
        private readonly Dictionary<ManipulationObjectInformation, Quaternion> _originalRotations = new();
        private readonly Dictionary<ManipulationObjectInformation, Vector3> _originalPositions = new();


        public RotateTool(BaseManipulationToolConfiguration configuration) : base(configuration)
        {
        }

        protected override bool ToolSpecificStartManipulation(ManipulationEventArgs args)
        {
            if (!base.ToolSpecificStartManipulation(args))
            {
                return false;
            }

            startRotation = args.Rotation;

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
            // Example: start is identity and the current rotation is 30 degrees about up. The
            // product is its inverse, which ToAngleAxis reports as 30 degrees about down. Negating
            // the angle yields +30 about up, matching the input.
            var rotationDelta = startRotation * Quaternion.Inverse(args.Rotation);
            rotationDelta.ToAngleAxis(out var rotationAngle, out var rotationAxis);
            float constrainedRotationAngle = Constraint.ConstrainRotation(-rotationAngle);

            foreach (var manipulatedObject in ManipulatedObjects)
            {
                // Position is restored as well because RotateAround about a point other than the
                // object's own position also moves it.
                manipulatedObject.Transform.position = _originalPositions[manipulatedObject];
                manipulatedObject.Transform.rotation = _originalRotations[manipulatedObject];

                manipulatedObject.Transform.RotateAround(_origins[manipulatedObject], rotationAxis, constrainedRotationAngle);
            }
        }

        protected override void ToolSpecificEndManipulation()
        {
            base.ToolSpecificEndManipulation();
            _originalPositions.Clear();
            _originalRotations.Clear();
        }
    }
}

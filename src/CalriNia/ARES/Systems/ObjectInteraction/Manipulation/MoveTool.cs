/*
 * Moves the selected objects by the constrained offset of the input position since manipulation
 * start. Start captures the input position and each object's world position. Every update restores
 * those positions and translates by the total delta, and end clears the snapshot.
 */
using System.Collections.Generic;
using CalriNia.VeldeLin.Definitions.ObjectInteractionService.ManipulationService;
using CalriNia.Services.ManipulationService;
using UnityEngine;

namespace CalriNia.ARES.Systems.ObjectInteraction.Manipulation
{
    public class MoveTool : BaseManipulationTool
    {
        private Vector3 _startPosition;
        private readonly Dictionary<ManipulationObjectInformation, Vector3> _originalPositions = new();

        public MoveTool(BaseManipulationToolConfiguration configuration) : base(configuration)
        {
        }

        protected override bool ToolSpecificStartManipulation(ManipulationEventArgs args)
        {
            if (!base.ToolSpecificStartManipulation(args))
            {
                return false;
            }

            _startPosition = args.Position;
            
            _originalPositions.Clear();
            foreach (var manipulatedObject in ManipulatedObjects)
            {
                _originalPositions.Add(manipulatedObject, manipulatedObject.Transform.position);
            }

            return true;
        }

        protected override void UpdateToolSpecificManipulation(ManipulationEventArgs args)
        {
            // Example: with start input (0, 0, 0) and current (0.5, 0, 0), an object originally at
            // (1, 2, 0) ends at (1.5, 2, 0), before Constraint alters the delta.
            var positionDelta = args.Position - _startPosition;
            var constrainedPositionDelta = Constraint.ConstrainMovement(positionDelta);

            foreach (var manipulatedObject in ManipulatedObjects)
            {
                // Restoring first makes the translation absolute from the snapshot rather than
                // cumulative across updates. An object missing from the snapshot throws
                // KeyNotFoundException.
                manipulatedObject.Transform.position = _originalPositions[manipulatedObject];
                
                manipulatedObject.Transform.Translate(constrainedPositionDelta, UnityEngine.Space.World);
            }
        }

        protected override void ToolSpecificEndManipulation()
        {
            base.ToolSpecificEndManipulation();
            _originalPositions.Clear();
        }
    }
}

/*
 * Combines moving, rotating and scaling of the selected objects into one gesture. At start it
 * records the input pose and scale and snapshots every manipulated object's transform. On each
 * update it computes the total position, rotation and scale change since start and passes each
 * through Constraint. It then restores every object to its snapshot and reapplies the constrained
 * change about a shared or per-object origin. The snapshots are filled by a successful start and
 * cleared by the end call, so updates need a prior start.
 */
using System;
using System.Collections.Generic;
using CalriNia.VeldeLin.Definitions.ObjectInteractionService.ManipulationService;
using CalriNia.VeldeLin.Utilities.TypeUtils;
using CalriNia.Services.ManipulationService;
using UnityEngine;

namespace CalriNia.ARES.Systems.ObjectInteraction.Manipulation
{
    public class BoundingBoxTool : BaseManipulationTool
    {
        /// <summary>
        /// These hold the input pose and scale from the start event, so each update measures the
        /// gesture from here and not from the previous update.
        /// </summary>
        private Quaternion _startRotation;
        private Vector3 _startPosition;
        private Vector3 _startScale;
        /// <summary>
        /// Per-object world rotation, world position and local scale are captured at start and
        /// keyed by the object info. Every update restores objects from these before applying the
        /// total delta, so changes do not compound across frames.
        /// </summary>
        private readonly Dictionary<ManipulationObjectInformation, Vector3> _originalScales = new();
        private readonly Dictionary<ManipulationObjectInformation, Vector3> _originalPositions = new();
        private readonly Dictionary<ManipulationObjectInformation, Quaternion> _originalRotations = new();

        public BoundingBoxTool(BaseManipulationToolConfiguration configuration) : base(configuration)
        {
        }

        protected override bool ToolSpecificStartManipulation(ManipulationEventArgs args)
        {
            if (!base.ToolSpecificStartManipulation(args))
            {
                return false;
            }

            _startScale = args.Scale;
            _startPosition = args.Position;
            _startRotation = args.Rotation;

            // These are cleared first so entries from an earlier manipulation do not remain. Add
            // throws ArgumentException if the same object appears twice in ManipulatedObjects.
            _originalRotations.Clear();
            _originalPositions.Clear();
            _originalScales.Clear();
            
            foreach (var manipulatedObject in ManipulatedObjects)
            {
                _originalRotations.Add(manipulatedObject, manipulatedObject.Transform.rotation);
                _originalPositions.Add(manipulatedObject, manipulatedObject.Transform.position);
                _originalScales.Add(manipulatedObject, manipulatedObject.Transform.localScale);
            }

            return true;
        }

        protected override void UpdateToolSpecificManipulation(ManipulationEventArgs args)
        {
            var positionDelta = args.Position - _startPosition;
            // Example: start is identity and the current rotation is 30 degrees about up. The
            // product is the inverse of that, which ToAngleAxis reports as 30 degrees about down.
            // Negating the angle below gives +30 about down's opposite, matching the input turn.
            var rotationDelta = _startRotation * Quaternion.Inverse(args.Rotation);
            // This is the scale ratio per axis against the start input. For example, start (2, 2,
            // 2) and current (3, 2, 1) give (1.5, 1, 0.5), which later multiplies each snapshot
            // scale after Constraint.
            var newScale = new Vector3(
                args.Scale.x / _startScale.x,
                args.Scale.y / _startScale.y,
                args.Scale.z / _startScale.z);

            rotationDelta.ToAngleAxis(out var rotationAngle, out var rotationAxis);


            float constrainedRotationAngle = Constraint.ConstrainRotation(-rotationAngle);
            var constrainedPositionDelta = Constraint.ConstrainMovement(positionDelta);
            var constrainedScaling = Constraint.ConstrainScaling(newScale);

            foreach (ManipulationObjectInformation manipulationObjectInformation in ManipulatedObjects)
            {
                // Each object is reset to its snapshot and moved by the total delta before
                // rotation and scaling, so repeated updates with the same input give the same
                // result.
                manipulationObjectInformation.Transform.position = _originalPositions[manipulationObjectInformation] + constrainedPositionDelta;
                manipulationObjectInformation.Transform.rotation = _originalRotations[manipulationObjectInformation];
                manipulationObjectInformation.Transform.localScale = _originalScales[manipulationObjectInformation];

                Vector3 originPoint;
                // Simultaneous uses the widget's position, so all objects turn and scale as a
                // group. Individual uses each object's own centre of geometry or pivot, chosen by
                // ReferencePosition. Any other enum value throws ArgumentOutOfRangeException after
                // this object has already been reset.
                switch (MultipleObjectBehaviorType)
                {
                    case VeldeLin.Definitions.ObjectInteractionService.ManipulationService.MultipleObjectBehaviorType.Simultaneous:
                        originPoint = Widget.transform.position;
                        break;
                    case VeldeLin.Definitions.ObjectInteractionService.ManipulationService.MultipleObjectBehaviorType.Individual:
                        switch (ReferencePosition)
                        {
                            case VeldeLin.Definitions.ObjectInteractionService.ManipulationService.ReferencePosition.Center:
                                originPoint = manipulationObjectInformation.CenterOfGeometry();
                                break;
                            case VeldeLin.Definitions.ObjectInteractionService.ManipulationService.ReferencePosition.Pivot:
                                originPoint = manipulationObjectInformation.Pivot;
                                break;
                            default:
                                throw new ArgumentOutOfRangeException();
                        }

                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }


                // Rotation is applied before scaling, both about the same origin. The target scale
                // is the captured local scale multiplied componentwise by the constrained ratio.
                manipulationObjectInformation.Transform.RotateAround(originPoint, rotationAxis, constrainedRotationAngle);
                manipulationObjectInformation.Transform.ScaleAround(
                    originPoint, Vector3.Scale(_originalScales[manipulationObjectInformation], constrainedScaling));
            }
        }

        protected override void ToolSpecificEndManipulation()
        {
            base.ToolSpecificEndManipulation();
            // These run after the base cleanup; the next start refills them.
            _originalRotations.Clear();
            _originalPositions.Clear();
            _originalScales.Clear();
        }
    }
}

/*
 * Scales the selected objects about their base-class origins. Start records the input scale and
 * each object's local scale. Updates take one of two paths depending on args.IsDelta: a
 * constrained ratio against the start input scale, or args.Scale used directly as a factor on the
 * base class's OriginalTransforms. End clears the per-object snapshot.
 */
using System.Collections.Generic;
using CalriNia.VeldeLin.Definitions.ObjectInteractionService.ManipulationService;
using CalriNia.VeldeLin.Utilities.TypeUtils;
using CalriNia.Services.ManipulationService;
using UnityEngine;

namespace CalriNia.ARES.Systems.ObjectInteraction.Manipulation
{
    public class ScaleTool : BaseManipulationTool
    {
        private Vector3 _initialScale;
        private readonly Dictionary<ManipulationObjectInformation, Vector3> _originalScales = new();

        public ScaleTool(BaseManipulationToolConfiguration configuration) : base(configuration)
        {
        }

        protected override bool ToolSpecificStartManipulation(ManipulationEventArgs args)
        {
            if (!base.ToolSpecificStartManipulation(args))
            {
                return false;
            }

            _initialScale = args.Scale;
            
            _originalScales.Clear();
            foreach (var manipulatedObject in ManipulatedObjects)
            {
                _originalScales.Add(manipulatedObject, manipulatedObject.Transform.localScale);
            }

            return true;
        }

        protected override void UpdateToolSpecificManipulation(ManipulationEventArgs args)
        {
            if (args.IsDelta)
            {
                var scale = args.Scale;
                // This is the ratio per axis against the start input. For example, start (2, 2, 2)
                // and current (3, 2, 1) give (1.5, 1, 0.5), which multiplies the snapshot scale
                // after Constraint. A zero component in the start scale makes that axis divide by
                // zero.
                var newScale = new Vector3(
                    scale.x / _initialScale.x,
                    scale.y / _initialScale.y,
                    scale.z / _initialScale.z);
                var constrainedScale = Constraint.ConstrainScaling(newScale);

                foreach (var manipulatedObject in ManipulatedObjects)
                {
                    manipulatedObject.Transform.ScaleAround(
                        _origins[manipulatedObject],
                        Vector3.Scale(_originalScales[manipulatedObject], constrainedScale));
                }
            }
            else
            {
                // This path applies args.Scale without Constraint. It reads original scales from
                // OriginalTransforms, keyed by Transform, not from _originalScales.
                foreach (var manipulatedObject in ManipulatedObjects)
                {
                    manipulatedObject.Transform.ScaleAround(
                        _origins[manipulatedObject],
                        Vector3.Scale(OriginalTransforms[manipulatedObject.Transform].LocalScale, args.Scale));
                }
            }
        }

        protected override void ToolSpecificEndManipulation()
        {
            base.ToolSpecificEndManipulation();
            _originalScales.Clear();
        }
    }
}

/*
 * Turns the local height of three axis handles, or the scale of a center handle, into a scale
 * result. Initialize stores each axis handle's starting height, GetArgs reports the scale derived
 * from the handle being dragged, and ResetTransforms puts the handles back to those heights.
 */
using System;
using CalriNia.VeldeLin.Definitions.ObjectInteractionService.ManipulationService;
using UnityEngine;

namespace CalriNia.ARES.Systems.ObjectInteraction.Manipulation
{
    internal class MoveableScaleWidget : MoveablesWidget
    {
        /// <summary>
        /// Starting local y offsets of the X, Y and Z handles, restored by ResetTransforms.
        /// </summary>
        private float defaultX;
        private float defaultY;
        private float defaultZ;

        protected override void Initialize(CalriNia.VeldeLin.Definitions.ObjectInteractionService.ManipulationService.BaseManipulationWidgetArgs args)
        {
            base.Initialize(args);
            // Each handle is kept on its local up axis, so only y is stored.
            defaultX = X.HostTransform.localPosition.y;
            defaultY = Y.HostTransform.localPosition.y;
            defaultZ = Z.HostTransform.localPosition.y;
        }

        /// <inheritdoc />
        protected override ManipulationEventArgs GetArgs(HandleType handle)
        {
            Vector3 scale = GetScale(handle);

            return new ManipulationEventArgs()
            {
                Position = transform.position,
                Rotation = transform.rotation,
                Scale = scale
            };
        }
        
        protected override void ResetTransforms(VeldeLin.Definitions.ObjectInteractionService.ManipulationService.ReferenceSpace referenceSpace, VeldeLin.Definitions.ObjectInteractionService.ManipulationService.ReferencePosition referencePosition)
        {
            base.ResetTransforms(referenceSpace, referencePosition);

            // Handles return to their stored heights with x and z zeroed, and the center handle
            // returns to unit scale.
            X.HostTransform.localPosition = Vector3.up * defaultX;
            Y.HostTransform.localPosition = Vector3.up * defaultY;
            Z.HostTransform.localPosition = Vector3.up * defaultZ;
            Center.HostTransform.localScale = Vector3.one;
        }

        private Vector3 GetScale(HandleType handle)
        {
            Vector3 scale;
            switch (handle)
            {
                // Dragging an axis handle scales uniformly by that handle's height and moves the
                // other two handles to match; e.g. X at y 1.5 gives scale (1.5, 1.5, 1.5) and sets
                // Y and Z to 1.5.
                case HandleType.X:
                    scale = Vector3.one * X.HostTransform.localPosition.y;
                    Y.HostTransform.localPosition = Vector3.up * scale.y;
                    Z.HostTransform.localPosition = Vector3.up * scale.z;
                    break;
                case HandleType.Y:
                    scale = Vector3.one * Y.HostTransform.localPosition.y;
                    X.HostTransform.localPosition = Vector3.up * scale.x;
                    Z.HostTransform.localPosition = Vector3.up * scale.z;
                    break;
                case HandleType.Z:
                    scale = Vector3.one * Z.HostTransform.localPosition.y;
                    X.HostTransform.localPosition = Vector3.up * scale.x;
                    Y.HostTransform.localPosition = Vector3.up * scale.y;
                    break;
                // The center handle's own local scale is used as is, so it can be non-uniform;
                // each axis handle is moved to the matching component.
                case HandleType.Center:
                    scale = Center.HostTransform.localScale;
                    X.HostTransform.localPosition = Vector3.up * scale.x;
                    Y.HostTransform.localPosition = Vector3.up * scale.y;
                    Z.HostTransform.localPosition = Vector3.up * scale.z;
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(handle), handle, null);
            }

            return scale;
        }
    }
}

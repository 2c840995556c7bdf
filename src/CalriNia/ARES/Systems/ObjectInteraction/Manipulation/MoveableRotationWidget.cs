/*
 * Reports the widget's current world position, rotation and local scale for any handle, so the
 * rotation result comes straight from the transform.
 */
using CalriNia.VeldeLin.Definitions.ObjectInteractionService.ManipulationService;
using UnityEngine;

namespace CalriNia.ARES.Systems.ObjectInteraction.Manipulation
{
    internal class MoveableRotationWidget : MoveablesWidget
    {
        /// <inheritdoc />
        protected override ManipulationEventArgs GetArgs(HandleType handle)
        {
            return new ManipulationEventArgs()
            {
                Position = transform.position,
                Rotation = transform.rotation,
                Scale = transform.localScale
            };
        }
    }

}

/*
 * Extends MoveablesWidget for translation. Locking axes also passes the lock set to the center
 * handle, and each manipulation reports the widget's own transform, whichever handle is dragged.
 */
using CalriNia.VeldeLin.Definitions.ObjectInteractionService.ManipulationService;
using UnityEngine;

namespace CalriNia.ARES.Systems.ObjectInteraction.Manipulation
{
    /// <summary>
    /// Backend for <see cref="MoveableTranslationWidget"/>.
    /// </summary>
    internal class MoveableTranslationWidget : MoveablesWidget
    {
        /// <summary>
        /// Turns moveables on or off accordingly.
        /// </summary>
        public override void HandleLockAxis(LockAxes axes)
        {
            // The base stores the locks and re-enables handles before the center's movement
            // constraint is set.
            base.HandleLockAxis(axes);

            if (Center)
                Center._ConstraintOnMovement = axes;
        }

        /// <summary>
        /// <inheritdoc cref="MoveablesWidget.GetArgs"/>
        /// </summary>
        protected override ManipulationEventArgs GetArgs(HandleType handle)
        {
            // The handle argument is ignored, so X, Y, Z and center all report the same transform
            // values.
            return new ManipulationEventArgs()
            {
                Position = transform.position,
                Rotation = transform.rotation,
                Scale = transform.localScale
            };
        }
    }
}

using CalriNia.VeldeLin.Definitions.ObjectInteractionService.ManipulationService;
using Microsoft.MixedReality.Toolkit.UI;
using UnityEngine;
using UnityEngine.Events;

namespace CalriNia.VeldeLin.Definitions.MRTK.BoundingBox
{
    /// <summary>
    /// Drag handle of a widget: an object manipulator that also reports when it is switched on
    /// or off, so faders and widgets can follow its state.
    /// </summary>
    public class Moveable : ObjectManipulator
    {
        public UnityEvent OnEnabledEvent = new UnityEvent();

        public UnityEvent OnDisabledEvent = new UnityEvent();

        /// <summary>
        /// Axes this handle may not move along. Handed to the move-axis constraint on the same
        /// object, which keeps those coordinates at their value from manipulation start.
        /// </summary>
        public LockAxes _ConstraintOnMovement
        {
            get => TryGetComponent(out CalriNiaMoveAxisConstraint constraint) ? constraint.ConstraintOnMovement : default;
            set
            {
                if (TryGetComponent(out CalriNiaMoveAxisConstraint constraint))
                {
                    constraint.ConstraintOnMovement = value;
                }
            }
        }

        protected virtual void OnEnable()
        {
            OnEnabledEvent?.Invoke();
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            OnDisabledEvent?.Invoke();
        }
    }
}

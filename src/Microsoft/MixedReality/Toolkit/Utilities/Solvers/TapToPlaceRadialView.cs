using CalriNia.VeldeLin.Definitions.ObjectInteractionService.ManipulationService;
using UnityEngine;

namespace Microsoft.MixedReality.Toolkit.Utilities.Solvers
{
    /// <summary>
    /// Radial view used while an object is being placed: it keeps the object in front of the
    /// user and lets the placing code read where the solver wants the object to be. Its
    /// reference direction is the tap-to-place rotation of the manipulation settings; the three
    /// that the radial view knows are passed on to it, the others decide the goal rotation here.
    /// </summary>
    public class TapToPlaceRadialView : RadialView
    {
        private TapToPlaceRotation _referenceDirection = TapToPlaceRotation.FacingWorldUp;

        public new TapToPlaceRotation ReferenceDirection
        {
            get => _referenceDirection;
            set
            {
                _referenceDirection = value;
                base.ReferenceDirection = value switch
                {
                    TapToPlaceRotation.GravityAligned => RadialViewReferenceDirection.GravityAligned,
                    TapToPlaceRotation.ObjectOriented => RadialViewReferenceDirection.ObjectOriented,
                    _ => RadialViewReferenceDirection.FacingWorldUp,
                };
            }
        }

        public override void SolverUpdate()
        {
            Quaternion rotationBefore = WorkingRotation;
            base.SolverUpdate();

            switch (_referenceDirection)
            {
                case TapToPlaceRotation.DoNotRotate:
                    GoalRotation = rotationBefore;
                    break;
                case TapToPlaceRotation.TrueZero:
                    GoalRotation = Quaternion.identity;
                    break;
                case TapToPlaceRotation.Upright:
                    Vector3 forward = GoalRotation * Vector3.forward;
                    forward.y = 0;
                    GoalRotation = forward.sqrMagnitude > 1e-6f ? Quaternion.LookRotation(forward, Vector3.up) : Quaternion.identity;
                    break;
            }
        }

        public Vector3 GetGoalPosition()
        {
            return GoalPosition;
        }

        public Quaternion GetGoalRotation()
        {
            return GoalRotation;
        }
    }
}

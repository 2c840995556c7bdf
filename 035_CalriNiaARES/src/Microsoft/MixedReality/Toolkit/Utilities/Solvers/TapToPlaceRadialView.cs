using UnityEngine;

namespace Microsoft.MixedReality.Toolkit.Utilities.Solvers
{
    /// <summary>
    /// Radial view used while an object is being placed: it keeps the object in front of the
    /// user and lets the placing code read where the solver wants the object to be.
    /// </summary>
    public class TapToPlaceRadialView : RadialView
    {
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

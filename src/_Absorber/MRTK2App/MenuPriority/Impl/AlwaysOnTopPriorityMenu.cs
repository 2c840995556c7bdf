/*
 * Ignores the index it is given, sets the solver's extra offset to Offset, then snaps the radial
 * view to that goal.
 */
using UnityEngine;

namespace _Absorber.MRTK2App.MenuPriority.Impl
{
    public class AlwaysOnTopPriorityMenu : PriorityMenu
    {
        public override void UpdatePosition(int index)
        {
            SolverHandler.AdditionalOffset = 1 * Offset;
            RadialView.UpdateWorkingPositionToGoal();
        }
    }
}

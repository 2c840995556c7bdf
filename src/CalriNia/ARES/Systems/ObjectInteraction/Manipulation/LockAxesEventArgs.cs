using System;
using CalriNia.VeldeLin.Definitions.ObjectInteractionService.ManipulationService;

namespace CalriNia.ARES.Systems.ObjectInteraction.Manipulation
{
    /// <summary>
    /// Settings for locking axes within manipulations.
    /// </summary>
    public class LockAxesEventArgs : EventArgs
    {
        /// <summary>
        /// True if the axes specified shall be locked.
        /// </summary>
        public bool Lock;
        /// <summary>
        /// The <see cref="LockAxes"/> to be locked.
        /// </summary>
        public LockAxes Axes;

        /// <summary>
        /// Settings for locking axes
        /// </summary>
        /// <param name="axes"> The axes to be locked.</param>
        /// <param name="setLocked"> True if the axes should be locked. False otherwise.</param>
        public LockAxesEventArgs(LockAxes axes, bool setLocked)
        {
            // Lock says whether Axes are to be locked or unlocked. Axes is a flag set, so one
            // event can carry several axes.
            Lock = setLocked;
            Axes = axes;
        }
    }
}

using CalriNia.VeldeLin.Core.GUI;
using Microsoft.MixedReality.Toolkit.Utilities.Solvers;
using UnityEngine;

namespace CalriNia.ARES.GlobalGUI.DetachableGUIElement
{
    /// <summary>
    /// Class is used for detachable menu. The purpose is to disable the
    /// Solver Handler on every detachable menu. The reason is that
    /// every menu sets hands ref and initializes solvers. These
    /// menu come with opacity change (top white object) so the
    /// detached movement is not seen. It becomes more clear
    /// when objects are near the surface which happens ex. for
    /// object placement menus.
    /// </summary>
    public class DetachableSolverBehaviour : DetachableMenu
    {
        [SerializeField]
        private SolverHandler _solverHandler;

        /// <summary>
        /// The SolverHandler runs only while the menu is attached, so solvers do not move a
        /// detached menu.
        /// </summary>
        public override void SetAttachedState(bool value)
        {
            base.SetAttachedState(value);
            // _solverHandler must be assigned in the inspector.
            _solverHandler.enabled = value;
        }
    }
}

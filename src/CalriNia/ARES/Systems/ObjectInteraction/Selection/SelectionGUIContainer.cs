using CalriNia.ARES.GlobalGUI.MultiPanelWindow;
using CalriNia.VeldeLin.Core.GUI;
using Microsoft.MixedReality.Toolkit;
using Microsoft.MixedReality.Toolkit.Utilities;
using UnityEngine;

namespace CalriNia.ARES.Systems.ObjectInteraction.Selection
{
    /// <summary>
    /// Container for the Selection GUI
    /// </summary>
    [System.Serializable]
    public class SelectionGUIContainer : BaseCalnoDexGUIContainer
    {
        /// <summary>
        /// The Implements attribute limits the inspector choice to types that implement
        /// ICalriNiaSelectionGUIController.
        /// </summary>
        [SerializeField]
        [Implements(typeof(ICalriNiaSelectionGUIController), TypeGrouping.None)]
        private SystemType _GUIController;

        [SerializeField]
        private SelectionGUIProfile _GUIProfile = default;
        
        /// <inheritdoc />
        public override void PassParametersToParentClassContainer()
        {
            // These fields hide the base fields with the same names. They must be copied down
            // before the base container reads its own fields.
            base._GUIController = _GUIController;
            base._GUIProfile    = _GUIProfile;
        }
    }
}

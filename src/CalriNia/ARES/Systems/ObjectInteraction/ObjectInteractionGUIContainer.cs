/*
 * Holds the inspector-set controller type and GUI profile for one object interaction window and
 * copies them into the generic base container. The Implements attribute limits the type picker to
 * controllers for ObjectInteractionMode. The base class's same-named fields receive these values
 * only when PassParametersToParentClassContainer runs.
 */
using CalriNia.ARES.GlobalGUI.MultiPanelWindow;
using CalriNia.VeldeLin.Definitions.ObjectInteractionService;
using Microsoft.MixedReality.Toolkit;
using Microsoft.MixedReality.Toolkit.Utilities;
using UnityEngine;

namespace CalriNia.ARES.Systems.ObjectInteraction
{
    [System.Serializable]
    public class ObjectInteractionGUIContainer : MultiPanelWindowGUIContainer<ObjectInteractionMode>
    {
        [SerializeField, Implements(typeof(ICalriNiaMultiPanelWindowGUIController<ObjectInteractionMode>), TypeGrouping.None)]
        private SystemType _GUIController;

        [SerializeField] private ObjectInteractionGUIProfile _GUIProfile;

        public override void PassParametersToParentClassContainer()
        {
            base._GUIController = _GUIController;
            base._GUIProfile = _GUIProfile;
        }

        public override MultiPanelWindowGUIProfile<ObjectInteractionMode> MultiPanelWindowGUIProfile =>
            _GUIProfile;
    }
}

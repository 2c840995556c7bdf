/*
 * Serializable session-typed GUI container for the multi-panel window; it holds the controller
 * type and GUI profile as inspector fields and copies them into the base class fields on request.
 */
using CalriNia.ARES.GlobalGUI.MultiPanelWindow;
using UnityEngine;
using Microsoft.MixedReality.Toolkit;
using Microsoft.MixedReality.Toolkit.Utilities;

namespace CalriNia.ARES.Systems.MultiUser.SessionHandler
{
    [System.Serializable]
    public class SessionWindowHandlerGUIContainer :
        MultiPanelWindowGUIContainer<SessionConnectionType>
    {
        /// <summary>
        /// Implements limits the inspector choice to types implementing the session window GUI
        /// controller interface.
        /// </summary>
        [SerializeField] [Implements(typeof(ICalriNiaMultiPanelWindowGUIController<SessionConnectionType>), TypeGrouping.None)] private SystemType _GUIController = null;

        [SerializeField] private SessionWindowHandlerGUIProfile _GUIProfile = null;

        public override MultiPanelWindowGUIProfile<SessionConnectionType> MultiPanelWindowGUIProfile =>
            _GUIProfile;

        /// <summary>
        /// Copies both fields into the same-named base fields they hide; the base only sees these
        /// values after this runs.
        /// </summary>
        public override void PassParametersToParentClassContainer()
        {
            base._GUIController = _GUIController;
            base._GUIProfile = _GUIProfile;
        }
    }
}

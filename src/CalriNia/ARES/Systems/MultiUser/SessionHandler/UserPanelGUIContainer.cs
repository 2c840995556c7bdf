/*
 * Serializable inspector container for the user panel: it picks the controller type and the GUI
 * profile, then copies them into the base container's fields.
 */
using Microsoft.MixedReality.Toolkit;
using UnityEngine;
using Microsoft.MixedReality.Toolkit.Utilities;

namespace CalriNia.ARES.Systems.MultiUser.SessionHandler
{
    [System.Serializable]
    public class UserPanelGUIContainer : BaseSessionPanelGUIContainer
    {
        [SerializeField]
        [Implements(typeof(IUserPanelController), TypeGrouping.ByNamespaceFlat)]
        private SystemType _GUIController;
        [SerializeField]
        private SessionPanelGUIProfile _GUIProfile;

        public SessionPanelGUIProfile GUIProfile => _GUIProfile;

        public override void PassParametersToParentClassContainer()
        {
            // The base class reads its own fields, so this copy must run before they are used.
            base._GUIController = _GUIController;
            base._GUIProfile = _GUIProfile;
        }
    }
}

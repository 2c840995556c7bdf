/*
 * Serializable holder of the settings controller type, limited to ISessionPanelController
 * implementers, and the panel profile; PassParametersToParentClassContainer copies both into the
 * base class's hidden fields.
 */
using System;
using Microsoft.MixedReality.Toolkit;
using Microsoft.MixedReality.Toolkit.Utilities;
using UnityEngine;

namespace CalriNia.ARES.Systems.MultiUser.SessionHandler
{
    [Serializable]
    public class SessionSettingsPanelGUIContainer : BaseSessionPanelGUIContainer
    {
        [SerializeField]
        [Implements(typeof(ISessionPanelController), TypeGrouping.ByNamespaceFlat)]
        private SystemType _GUIController;

        [SerializeField]
        private SessionPanelGUIProfile _GUIProfile;

        public SessionPanelGUIProfile GUIProfile => _GUIProfile;

        public override void PassParametersToParentClassContainer()
        {
            base._GUIController = _GUIController;
            base._GUIProfile = _GUIProfile;
        }
    }
}

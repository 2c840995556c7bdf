/*
 * Asset type for the session window GUI profile, creatable from the editor's asset menu; its
 * GUIPrefab returns the assigned SessionWindowPanel.
 */
using CalriNia.ARES.GlobalGUI.MultiPanelWindow;
using UnityEngine;
using Microsoft.MixedReality.Toolkit.Utilities;

namespace CalriNia.ARES.Systems.MultiUser.SessionHandler
{
    [CreateAssetMenu(menuName = "CalriNia/ARES/Systems/Multi-User/Session Handler GUI Profile",
        fileName = "SessionHandlerGUIProfile",
        order = 5)]
    public class SessionWindowHandlerGUIProfile :
        MultiPanelWindowGUIProfile<SessionConnectionType>
    {
        [SerializeField] private SessionWindowPanel _GUIPrefab = null;

        /// <summary>
        /// Returned as the base element type; null when no prefab has been assigned.
        /// </summary>
        public override MultiPanelWindowGUIElement<SessionConnectionType> GUIPrefab => _GUIPrefab;
    }
}

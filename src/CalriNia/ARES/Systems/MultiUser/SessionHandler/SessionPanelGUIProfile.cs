/*
 * Scriptable profile whose panel GUI prefab is the session panel element assigned in the
 * inspector.
 */
using CalriNia.ARES.GlobalGUI.MultiPanelWindow;
using UnityEngine;

namespace CalriNia.ARES.Systems.MultiUser.SessionHandler
{
    [CreateAssetMenu(menuName = "CalriNia/ARES/Systems/Multi-User/Session Panel GUI Profile", fileName = "SessionPanelGUIProfile", order = 9)]
    public class SessionPanelGUIProfile : BasePanelGUIProfile
    {
        [SerializeField]
        public BasePanelGUIElement _panel;
        public override BasePanelGUIElement PanelGUIPrefab => _panel;
    }
}

/*
 * Controls the session handler window, a multi-panel window keyed by SessionConnectionType and
 * placed with a rightward offset. The tab methods forward to the window when it is a
 * SessionWindowPanel and otherwise do nothing. They can therefore be called before the window
 * exists without any effect.
 */
using CalriNia.ARES.GlobalGUI.MultiPanelWindow;
using CalriNia.VeldeLin.Core.GUI;
using UnityEngine;

namespace CalriNia.ARES.Systems.MultiUser.SessionHandler
{
    public class SessionWindowController : BasePanelGUIController<SessionConnectionType>, ISessionHandlerGUIController
    {
        protected override MultiPanelWindowGUIElement<SessionConnectionType> GUIPanelWindow { get; set; }
        protected override string WindowName => "SessionHandlerWindow";
        protected override Vector3 WindowPanelOffset => Vector3.right;
        /// <summary>
        /// Null both when no window is set and when the window is some other
        /// MultiPanelWindowGUIElement type, since the cast uses as.
        /// </summary>
        private SessionWindowPanel SessionPanel
        {
            get
            {
                if (GUIPanelWindow == null)
                {
                    return null;
                }

                return GUIPanelWindow as SessionWindowPanel;
            }
        }

        public SessionWindowController(SessionWindowHandlerGUIProfile guiProfile, SessionWindowHandlerActions actions) : base(guiProfile, actions)
        {
        }

        /// <summary>
        /// Each of these tab methods returns quietly when SessionPanel is null.
        /// </summary>
        public void DeactivateExcludedSessionModeButton()
        {
            if(SessionPanel == null)
            {
                return;
            }

            SessionPanel.DeactivateExcludedSessionTab();
        }

        public void ActivateAllTabs()
        {
            if(SessionPanel == null)
            {
                return;
            }

            SessionPanel.ActivateAllTabs();
        }

        public void DeactivateAllTabs()
        {
            if (SessionPanel == null)
            {
                return;
            }

            SessionPanel.DeactivateAllTabs();
        }

        /// <summary>
        /// The index is passed through unchecked, so range handling is left to SessionWindowPanel.
        /// </summary>
        public void SetSelectedTab(int index)
        {
            if (SessionPanel == null)
            {
                return;
            }
            SessionPanel.SetSelectedTab(index);
        }

        public void DeactivateTab(int index)
        {
            if (SessionPanel == null)
            {
                return;
            }
            SessionPanel.DeactivateTab(index);
        }
    }
}

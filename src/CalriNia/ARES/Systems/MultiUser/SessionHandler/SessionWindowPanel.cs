/*
 * Provides the session window's header tab operations on top of the inherited flat header. Setup
 * stores the panel containers and hides the header's final tab, and a container refresh only
 * redraws the header. Local and cloud tabs sit at positions 0 and 1, and the excluded-tab helpers
 * pick which one to toggle from the current selection.
 */
using System.Collections.Generic;
using System.Linq;
using CalriNia.ARES.GlobalGUI.HeaderTabs;
using CalriNia.ARES.GlobalGUI.MultiPanelWindow;
using CalriNia.ARES.Systems.UserActionsHistory;

namespace CalriNia.ARES.Systems.MultiUser.SessionHandler
{
    public class SessionWindowPanel : MultiPanelWindowGUIElement<SessionConnectionType>
    {
        private const int LOCAL_SESSION_TAB_INDEX = 0;
        private const int CLOUD_SESSION_TAB_INDEX = 1;

        public override void Initialize(MultiPanelWindowActions<SessionConnectionType> actions,
            UndoRedoActions undoRedoActions,
            List<BasePanelModeContainer<SessionConnectionType>> containers)
        {
            // Only the containers and the header are set up; actions and undoRedoActions are not
            // used here.
            this.Containers = containers;

            InitializeHeader(ref _flatHeader);
        }

        protected override void InitializeHeader<THeader>(ref THeader header)
        {
            base.InitializeHeader(ref header);

            // Headers other than FlatHeader get only the base setup.
            if (header is not FlatHeader flatHeader)
            {
                return;
            }

            // Last throws on an empty tab list, so the header needs at least one tab; the final
            // tab starts hidden.
            flatHeader.Tabs.Last().Tab.gameObject.SetActive(false);
        }

        public override void UpdateHeaderContentIndex(SessionConnectionType currentMode)
        {
        }

        public override void UpdatePanelModeContainers(List<BasePanelModeContainer<SessionConnectionType>> containers)
        {
            // The container list is ignored; only the header is redrawn.
            _flatHeader.UpdateHeader();
        }

        /// <summary>
        /// Disables whichever of local and cloud is not selected: selecting 0 disables 1 and
        /// selecting 1 disables 0; any other selection changes nothing. ActivateExcludedSessionTab
        /// mirrors this.
        /// </summary>
        public void DeactivateExcludedSessionTab()
        {
            if (_flatHeader.CurrentSelectionTabIndex == LOCAL_SESSION_TAB_INDEX)
            {
                _flatHeader.DeactivateTab(CLOUD_SESSION_TAB_INDEX);
            }
            else if (_flatHeader.CurrentSelectionTabIndex == CLOUD_SESSION_TAB_INDEX)
            {
                _flatHeader.DeactivateTab(LOCAL_SESSION_TAB_INDEX);
            }
        }

        public void ActivateExcludedSessionTab()
        {
            if (_flatHeader.CurrentSelectionTabIndex == LOCAL_SESSION_TAB_INDEX)
            {
                _flatHeader.ActivateTab(CLOUD_SESSION_TAB_INDEX);
            }
            else if (_flatHeader.CurrentSelectionTabIndex == CLOUD_SESSION_TAB_INDEX)
            {
                _flatHeader.ActivateTab(LOCAL_SESSION_TAB_INDEX);
            }
        }

        /// <summary>
        /// Only the local and cloud tabs are touched; any later tab keeps its state.
        /// </summary>
        public void ActivateAllTabs()
        {
            _flatHeader.ActivateTab(CLOUD_SESSION_TAB_INDEX);
            _flatHeader.ActivateTab(LOCAL_SESSION_TAB_INDEX);
        }

        public void DeactivateAllTabs()
        {
            _flatHeader.DeactivateTab(CLOUD_SESSION_TAB_INDEX);
            _flatHeader.DeactivateTab(LOCAL_SESSION_TAB_INDEX);
        }

        public void DeactivateTab(int index)
        {
            _flatHeader.DeactivateTab(index);
        }

        public void SetSelectedTab(int index)
        {
            _flatHeader.SetTabSelected(index, false);
        }
    }
}

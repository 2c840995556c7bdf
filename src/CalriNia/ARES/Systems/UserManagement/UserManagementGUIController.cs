/*
 * Opens and closes the user account panel as a detachable menu and relays name updates to it.
 * InitializeGUI spawns the panel under AppUiTransform and fills it with the names fetched through
 * the GUI actions. The panel's display-name requests become saved change requests. The name
 * setters do nothing while no panel exists.
 */
using CalriNia.ARES.GlobalGUI.DetachableGUIElement;
using CalriNia.VeldeLin.Core.GUI;
using UnityEngine;

namespace CalriNia.ARES.Systems.UserManagement
{
    public class UserManagementGUIController : ARESDetachableMenuGUIController, IUserManagementGUIController
    {
        private readonly UserManagementGUIProfile _guiProfile;
        private readonly UserManagementGUIActions _guiActions;
        
        private IUserAccountPanel _userAccountPanel;

        public UserManagementGUIController(
            UserManagementGUIProfile profile,
            UserManagementGUIActions actions
            ) : base(actions)
        {
            _guiProfile = profile;
            _guiActions = actions;
        }

        public void SetUserName(string newUserName)
        {
            _userAccountPanel?.SetUserName(newUserName);
        }
        
        public void SetDisplayName(string newDisplaName)
        {
            _userAccountPanel?.SetDisplayName(newDisplaName);
        }
        
        protected override ICalriNiaGUIElement InitializeGUI()
        {
            // Returning null when a panel already exists keeps a second one from being spawned.
            if (_userAccountPanel != null)
                return null;

            GameObject newGui = Object.Instantiate(_guiProfile.UserAccountPanel, AppUiTransform);
            _userAccountPanel = newGui.GetComponent<IUserAccountPanel>();
            string userName = _guiActions.GetInitialUserName();
            string displayName = _guiActions.GetInitialDisplayName();
            _userAccountPanel.Initialize(userName, displayName);
            
            _userAccountPanel.NewDisplayNameRequested += OnNewDisplayNameRequested;

            return InitializeGUI(newGui);
        }

        protected override ICalriNiaGUIElement DestroyGui()
        {
            if (_userAccountPanel == null)
            {
                return null;
            }

            // The panel is held through its interface, so it is cast to CalriNiaGUIElement to
            // reach its GameObject. Clearing the field first lets the next InitializeGUI build a
            // fresh panel.
            GameObject userAccountPanelObject = ((CalriNiaGUIElement)_userAccountPanel).gameObject;
            _userAccountPanel = null;

            return DestroyGui(userAccountPanelObject, true);
        }
        
        private void OnNewDisplayNameRequested(string newDisplayName)
        {
            // Passing true asks for the user account to be saved, unlike the mediator's
            // user-switch path.
            _guiActions.RequestNewDisplayName(newDisplayName, true);
        }
    }
}

/*
 * Drives the user account GUI. It takes its GUI container from the per-device list, gives the
 * controller open, close and name callbacks, and keeps the shown names in step with the user
 * management service. Display names are handled only when the service lists
 * IDisplayNameUserAccountProperty among its account properties; otherwise the user name stands in
 * on a user switch. Changes go through UserManagementMediator, and the panel then shows the value
 * read back from the service. Initialize must run first so that the service and controller fields
 * are set.
 */
using System.Collections.Generic;
using CalriNia.ARES.Systems.Keyboards;
using CalriNia.VeldeLin.Core.GUI;
using CalriNia.VeldeLin.Core.Mediators;
using CalriNia.VeldeLin.Core.Services;
using CalriNia.VeldeLin.Definitions.UserManagementService;
using CalriNia.Services.UserManagementService;
using UnityEngine;
using Application = CalriNia.VeldeLin.Core.Application;

namespace CalriNia.ARES.Systems.UserManagement
{
    public class UserManagementGUIMediator : BaseCalriNiaGUIMediator
    {
        private ICalriNiaUserManagementService _userManagementService;

        private IUserManagementGUIController _GUIElementGUIController;

        [Tooltip("A reference to the User Management Mediator that communicates with the User Management Service")] 
        [SerializeField] private UserManagementMediator _userManagementHandler;
        [SerializeField] private ARESKeyboardMediator _keyboardMediator;

        [Tooltip("For each supported device configure the according GUI Container (i.e. GUI Controller and GUI Profile")]
        [SerializeField] private List<ARESUserManagementGUIContainer> _GUIContainers = new List<ARESUserManagementGUIContainer>();

        private ARESUserManagementGUIContainer _activeGUIContainer;

        private UserManagementGUIActions _GUIactions;

        private const string GUEST_KEYPHRASE = "CalriNia";

        public override void Initialize()
        {
            GetServices();
            // The service is fetched first because the subscription below uses it. The out
            // parameters fill the active container, actions and controller fields from
            // _GUIContainers.
            InitializeGuiParameters<ARESUserManagementGUIContainer, UserManagementGUIActions, IUserManagementGUIController>(_GUIContainers, out _activeGUIContainer, out _GUIactions, out _GUIElementGUIController);
            
            _userManagementService.NewCurrentUser += SwitchCurrentUser;
        }

        public override CalriNiaGUIActions SetGuiActions()
            => new UserManagementGUIActions
            {
                CloseGUI = CloseGUI,
                RequestNewDisplayName = ChangeDisplayName,
                GetInitialUserName = GetCurrentUserName,
                GetInitialDisplayName = GetInitialDisplayName,
            };

        /// <summary>
        /// Base state is updated before the controller opens the panel, and CloseGUI follows the
        /// same order.
        /// </summary>
        public override void OpenGUI()
        {
            base.OpenGUI();
            _GUIElementGUIController.OpenGUI();
        }
        
        public override void CloseGUI()
        {
            base.CloseGUI();
            _GUIElementGUIController.CloseGui();
        }

        private void GetServices()
        {
            _userManagementService = Application.CalnoDex.UserManagementService;
        }
        
        private void SwitchCurrentUser(ICalriNiaUserAccount newUserAccount)
        {
            ICalriNiaUserAccount newUser = newUserAccount;
            // A null account, or no controller yet, leaves the panel as it was.
            if (newUser == null || _GUIElementGUIController == null)
                return;
            
            _GUIElementGUIController.SetUserName(newUser.Credentials.UserName);
            
            // With display names registered, the stored name is written back unsaved (false) to
            // refresh the panel. Without them, the user name is shown as the display name.
            if (_userManagementService.UserAccountProperties.ContainsKey(typeof(IDisplayNameUserAccountProperty)))
            {
                IDisplayNameUserAccountProperty displayName = _userManagementService.GetUserAccountProperty<IDisplayNameUserAccountProperty>(newUser);
                ChangeDisplayName(displayName.Property, false);
            }
            else{
                _GUIElementGUIController.SetDisplayName(newUser.Credentials.UserName);
            }
        }

        private void ChangeDisplayName(string newDisplayName, bool saveUserAccount = true)
        {
            ICalriNiaUserAccount currentUser = _userManagementService.GetCurrentUser();
            if (currentUser == null)
            {
                Debug.Log("No user is logged in!");
                return;
            }

            // If the display-name property type is not registered, nothing changes and the panel
            // is not updated.
            if (_userManagementService.UserAccountProperties.ContainsKey(typeof(IDisplayNameUserAccountProperty)))
            {
                DisplayNamePropertyContainer container = new DisplayNamePropertyContainer { DisplayName = newDisplayName };
                // saveUserAccount is false on a user switch and true when the panel requests a
                // change.
                _userManagementHandler.TryChangeUserAccountProperty(
                    GUEST_KEYPHRASE,
                    typeof(IDisplayNameUserAccountProperty),
                    container,
                    saveUserAccount
                );
                    
                // The panel shows the value read back from the service rather than newDisplayName,
                // so it reflects what is stored. A null property shows as an empty string.
                IDisplayNameUserAccountProperty displayName = _userManagementService.GetUserAccountProperty<IDisplayNameUserAccountProperty>(currentUser);
                Debug.Log("UserAccountProperty: " + displayName.Property);

                _GUIElementGUIController.SetDisplayName(displayName.Property ?? "");
            }
        }
        
        private string GetCurrentUserName()
        {
            ICalriNiaUserAccount currentUser = _userManagementService.GetCurrentUser();
            // With no logged-in user, the name is an empty string rather than null.
            if (currentUser == null)
                return "";
            
            return currentUser.Credentials.UserName;
        }

        private string GetInitialDisplayName()
        {
            ICalriNiaUserAccount currentUser = _userManagementService.GetCurrentUser();

            string displayName = "";
            if (currentUser != null && _userManagementService.UserAccountProperties.ContainsKey(typeof(IDisplayNameUserAccountProperty)))
            {
                displayName = _userManagementService.GetUserAccountProperty<IDisplayNameUserAccountProperty>(currentUser).Property;
            }

            // No user, no display-name property, or a null or empty value all yield "".
            if (string.IsNullOrEmpty(displayName))
                return "";
            else
                return displayName;
        }
    }
}

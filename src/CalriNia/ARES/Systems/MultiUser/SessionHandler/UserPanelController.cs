/*
 * Mediates between the multi-user logic and the session user panel. Session ID, pending join
 * request, auto-accept state and IP addresses are cached in fields, so values set before the GUI
 * exists are replayed by InitializeGUI once the panel is created. Methods that check the panel
 * forward only when it exists. ActivateAutoAcceptToggle, ActivateQrPathDisplay,
 * ActivateSessionIdFields and UpdateSessionQrFilePath don't check, and must be called after
 * InitializeGUI.
 */
using System.Collections.Generic;
using CalriNia.Isar.CloudSignaling;
using CalriNia.ARES.GlobalGUI.MultiPanelWindow;
using CalriNia.ARES.GlobalGUI.DropDowns;
using CalriNia.VeldeLin.Core.Application;
using CalriNia.VeldeLin.Core.GUI;
using CalriNia.VeldeLin.Core.Services;
using CalriNia.Services.MultiUser;
using Object = UnityEngine.Object;

namespace CalriNia.ARES.Systems.MultiUser.SessionHandler
{
    public class UserPanelController : BaseSessionPanelController, IUserPanelController
    {
        private SessionUserPanel _sessionUserPanel;
        private SessionInfo _pendingSessionInfo;
        private string _sessionId;
        private bool _isAutoAcceptToggleActive;
        private MultiUserService _multiUserService;
        private readonly List<DropDownItemContainer> _ipDropDownItems = new List<DropDownItemContainer>();

        public UserPanelController(SessionPanelGUIProfile guiProfile, UserGUIActions actions) : base(guiProfile,actions)
        {
        }

        protected override ICalriNiaGUIElement InitializeGUI()
        {
            _multiUserService = CalnoDex.GetService<ICalriNiaMultiUserService>() as MultiUserService;
            // The panel can be resolved only after the base has built the GUI element.
            ICalriNiaGUIElement userPanelGui = base.InitializeGUI();
            _sessionUserPanel = SessionPanel as SessionUserPanel;
            Debug.Assert(_sessionUserPanel != null);
            // Replays the cached session ID, which is null if UpdateSessionId was never called.
            UpdateSessionId(_sessionId);
            InitializeQrPath();

            // Restores the pending-request view only if a request was started and not ended before
            // the panel existed.
            if (_pendingSessionInfo != null)
            {
                UpdatePendingRequestStarted(_pendingSessionInfo);
            }

            // Replays the last auto-accept value, false by default.
            SetAutoAcceptToggleEnabled(_isAutoAcceptToggleActive);
            if (_sessionUserPanel != null)
            {
                _sessionUserPanel.SetIpAddresses(_ipDropDownItems);
            }

            return userPanelGui;
        }

        private void InitializeQrPath()
        {
            _sessionUserPanel.EnableQrPathField(false);
        }

        public void UpdatePendingRequestStarted(SessionInfo sessionInfo)
        {
            // Cached even when the panel is missing, so InitializeGUI can show the request later.
            _pendingSessionInfo = sessionInfo;
            // Unity's bool conversion is false both when the panel is null and when it has been
            // destroyed.
            if (_sessionUserPanel)
            {
                _sessionUserPanel.OnRequestPendingStarted(sessionInfo);
            }
        }

        public void UpdatePendingRequestEnded()
        {
            // Cleared so a rebuilt panel doesn't reopen an ended request.
            _pendingSessionInfo = null;
            if (_sessionUserPanel)
            {
                _sessionUserPanel.UpdatePendingRequestEnded();
            }
        }

        public void UpdateUserList()
        {
            if (_sessionUserPanel)
            {
                _sessionUserPanel.UpdateUserList();
            }
        }

        public void UpdateSessionId(string sessionId = "")
        {
            _sessionId = sessionId;
            if (_sessionUserPanel)
            {
                _sessionUserPanel.UpdateSessionId(sessionId);
            }
        }

        public void ActivateAutoAcceptToggle(bool isVisible)
        {
            _sessionUserPanel.ActivateAutoAcceptToggle(isVisible);
        }

        public void ActivateQrPathDisplay(bool isActive)
        {
            _sessionUserPanel.EnableQrPathField(isActive);
        }

        public void ActivateSessionIdFields(bool isActive)
        {
            _sessionUserPanel.EnableSessionIdFields(isActive);
        }
        
        public void UpdateSessionQrFilePath(string path)
        {
            _sessionUserPanel.UpdateSessionQrPath(path);
        }
        
        public void SetIpAddresses(List<SerializedIpAddress> addresses)
        {
            // The controller keeps ownership of the list and rebuilds it on each call. The panel
            // receives this same instance. An empty input still clears the cache, but the panel
            // ignores empty lists, so its dropdown keeps the old items.
            _ipDropDownItems.Clear();
            foreach (SerializedIpAddress address in addresses)
            {
                // Each address becomes a text-only item showing its IP string, with no icon and no
                // localization.
                DropDownItemContainer item = new DropDownItemContainer()
                {
                    UseIcon = false,
                    UseText = true,
                    UseLocaID = false,
                    Text = address.IP
                };
                _ipDropDownItems.Add(item);
            }

            if (_sessionUserPanel)
            {
                _sessionUserPanel.SetIpAddresses(_ipDropDownItems);
            }
        }

        public void SetAutoAcceptToggleEnabled(bool isEnabled)
        {
            if (_sessionUserPanel)
            {
                _sessionUserPanel.SetAutoAcceptToggle(isEnabled);
            }

            // Stored after forwarding, so a later InitializeGUI replays the same state.
            _isAutoAcceptToggleActive = isEnabled;
        }

        public void ReactivateAutoConnectButton()
        {
            if (_sessionUserPanel)
            {
                _sessionUserPanel.ReactivateAutoConnectButton();
            }
        }
    }
}

/*
 * Drives the multi-user session window by listening to the multi-user service's session and
 * connection events, turning them into a panel mode, and reshaping the header tabs and session
 * panel controls to match. Events are wired only after all services are registered, and OnDestroy
 * unwires them. CurrentPanelMode is updated even while the window is closed, but panel switches
 * and UI changes happen only when the window or its controllers exist, so the next open shows the
 * right state. A queue of candidate addresses feeds join requests one at a time, and a QR code
 * manager prepares, reads and cleans up session QR codes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CalriNia.ARES.GlobalGUI.MultiPanelWindow;
using CalriNia.ARES.Systems.Notifications;
using CalriNia.ARES.Systems.SpatialAwareness.QRCodeReading;
using CalriNia.Services.MultiUser;
using CalriNia.VeldeLin.Core.Application;
using CalriNia.VeldeLin.Core.GUI;
using CalriNia.VeldeLin.Core.Services;
using CalriNia.VeldeLin.Definitions.NotificationService;
using UnityEngine;
using UnityEngine.Serialization;

namespace CalriNia.ARES.Systems.MultiUser.SessionHandler
{
    public class SessionWindowHandler :
        MultiPanelWindowHandler<SessionConnectionType>
    {
        /// <summary>
        /// Header tab positions used by SetSelectedTab and DeactivateTab: local is 0, cloud is 1,
        /// settings is 2.
        /// </summary>
        private const int LOCAL_SESSION_TAB_INDEX = 0;
        private const int CLOUD_SESSION_TAB_INDEX = 1;
        private const int SESSION_SETTINGS_TAB_INDEX = 2;

        public QRCodeReaderHandler QrCodeReaderHandler => _qrCodeReaderHandler;
        [SerializeField] private QRCodeReaderHandler _qrCodeReaderHandler;

        [SerializeField]
        private ARESAcknowledgementNotificationContainer _qrCodeInvalidForCloudSession;

        [SerializeField]
        private ARESAcknowledgementNotificationContainer _qrCodeInvalidForLocalSession;

        [SerializeField] [FormerlySerializedAs("_GUIContainers")] private List<SessionWindowHandlerGUIContainer> _guiContainers = new List<SessionWindowHandlerGUIContainer>();
        [SerializeField] private List<SessionPanelHandlerContainer> _panelContainers = new List<SessionPanelHandlerContainer>();

        [SerializeField] private SessionConnectionType _sessionType;

        /// <summary>
        /// Mediator of the first panel container whose mode is SessionSettings; null when there is
        /// none or its mediator is not a SessionSettingsPanelMediator.
        /// </summary>
        public SessionSettingsPanelMediator SessionSettingsPanelMediator =>
            _panelContainers
                .FirstOrDefault(i => i.Mode == SessionConnectionType.SessionSettings)
                ?.PanelMediator as SessionSettingsPanelMediator;

        /// <summary>
        /// ConvertAll builds a new upcast list on every read, so edits to the returned list never
        /// reach _guiContainers; PanelContainers below works the same way.
        /// </summary>
        protected override List<MultiPanelWindowGUIContainer<SessionConnectionType>> GUIContainers =>
            _guiContainers.ConvertAll<MultiPanelWindowGUIContainer<SessionConnectionType>>(
                container => container);

        protected override List<BasePanelModeContainer<SessionConnectionType>> PanelContainers =>
            _panelContainers.ConvertAll<BasePanelModeContainer<SessionConnectionType>>(
                container => container);

        private ICalriNiaNotificationService _notificationService =>
            CalnoDex.NotificationService;

        /// <summary>
        /// Null whenever the current panel's mediator is not a UserPanelMediator, which is why each
        /// session panel helper below checks it first.
        /// </summary>
        private UserPanelMediator _userPanelMediator => CurrentPanelMediator as UserPanelMediator;

        /// <summary>
        /// Candidate join addresses, used first in first out: AddIpAddress enqueues, each
        /// Connecting state dequeues at most one, and entering a session or ClearIpList empties it.
        /// </summary>
        private readonly Queue<SerializedIpAddress> _pendingConnectionAddresses = new Queue<SerializedIpAddress>();

        /// <summary>
        /// Kept even while the panel UI is missing, so UpdateHeaderTabs can push it again once the
        /// session player panel is shown.
        /// </summary>
        [FormerlySerializedAs("_lastQrCodePath")]
        public string LastQrCodePath = "";

        public MultiUserService MultiUserService => _multiUserService;
        private MultiUserService _multiUserService;

        public SessionQrCodeManager SessionQrCodeManager => _sessionQrCodeManager;
        private SessionQrCodeManager _sessionQrCodeManager;

        public SessionInfo SessionInfo => _sessionInfo;
        private SessionInfo _sessionInfo;

        public bool HasIpAddresses => _pendingConnectionAddresses.Count > 0;

        /// <summary>
        /// Null when there is no element controller or it is not a SessionWindowController; the tab
        /// helpers then do nothing.
        /// </summary>
        private SessionWindowController _sessionWindowController
        {
            get
            {
                if (ElementController == null)
                {
                    return null;
                }

                return ElementController as SessionWindowController;
            }
        }

        /// <summary>
        /// Needs OnAllServicesRegistered to have run; before that the service field is null.
        /// </summary>
        public bool IsInSession => _multiUserService.IsInSession;

        public override void Initialize()
        {
            // The manager receives this handler, and the session, QR and cleanup methods below all
            // go through it.
            _sessionQrCodeManager = new SessionQrCodeManager(this);

            base.Initialize();
        }

        public override CalriNiaGUIActions SetGuiActions()
        {
            return new SessionWindowHandlerActions
            {
                CloseGUI = Gui_ClosedGui,
                BodyCreated = Gui_BodyCreated,
                ModeChanged = Gui_ModeChanged,
                SetGUIEnable = Gui_GuiEnabled
            };
        }

        private void Gui_ClosedGui()
        {
            this.CloseGUI();
        }

        public override void OpenGUI()
        {
            // Tabs are refreshed after the base open so the header matches CurrentPanelMode as it
            // stands once the window is open.
            base.OpenGUI();

            UpdateHeaderTabs();
        }

        protected override void OnAllServicesRegistered(CalnoDex.ServiceRegistryEventArgs eventArgs)
        {
            base.OnAllServicesRegistered(eventArgs);

            // Direct cast: this throws if the registered ICalriNiaMultiUserService is not a
            // MultiUserService. Events are registered only after the service is fetched.
            _multiUserService =
                (MultiUserService)CalnoDex.GetService<ICalriNiaMultiUserService>();

            RegisterEvents();
        }

        private void RegisterEvents()
        {
            _multiUserService.SessionCreated += MultiUser_SessionCreated;
            _multiUserService.SessionJoined += MultiUser_SessionJoined;
            _multiUserService.DisconnectedFromSession += MultiUser_Disconnected;
            _multiUserService.SessionClosed += MultiUser_SessionClosed;

            _multiUserService.ModeChanged += MultiUser_ModeChanged;
            _multiUserService.ConnectionStateChanged += MultiUser_ConnectionStateChanged;

            // BeforeOpened is hooked here too, so the open-time mode correction only runs once
            // services are registered.
            this.BeforeOpened += InternalAction_BeforeOpened;
        }

        private void DeregisterEvents()
        {
            // The service is null if the object is destroyed before services were registered; only
            // the window event is removed then.
            if (_multiUserService is not null)
            {
                _multiUserService.SessionCreated -= MultiUser_SessionCreated;
                _multiUserService.SessionJoined -= MultiUser_SessionJoined;
                _multiUserService.DisconnectedFromSession -= MultiUser_Disconnected;
                _multiUserService.SessionClosed -= MultiUser_SessionClosed;

                _multiUserService.ModeChanged -= MultiUser_ModeChanged;
                _multiUserService.ConnectionStateChanged -= MultiUser_ConnectionStateChanged;
            }

            this.BeforeOpened -= InternalAction_BeforeOpened;
        }

        /// <summary>
        /// Connected jumps straight to the session player panel and stops. Connecting first tries
        /// the next queued address, then falls through to the checks below, as any other state
        /// does. Those checks return the window to the local panel when the service is in local
        /// mode without a session, and re-enable all tabs whenever there is no session.
        /// </summary>
        private void MultiUser_ConnectionStateChanged(ConnectionState state)
        {
            if (state == ConnectionState.Connected)
            {
                ChangePanelMode(SessionConnectionType.SessionPlayer);

                UpdateActiveHeaderTabs();
                return;
            }
            else if (state == ConnectionState.Connecting)
            {
                // Each Connecting report consumes at most one address; with two queued, the first
                // report requests the first address and leaves the second for a later report.
                ConnectWithPendingIpAddresses();
            }

            if (CurrentPanelMode != SessionConnectionType.Local &&
                _multiUserService.Mode == MultiUserMode.Local &&
                !this.IsInSession)
            {
                ChangePanelMode(SessionConnectionType.Local);
            }

            if (this.IsInSession == false)
            {
                ActivateAllTabs();
            }
        }

        /// <summary>
        /// With multi-user off the remembered session type is used; being in a session overrides
        /// that with the session player panel because that check comes second.
        /// </summary>
        private void InternalAction_BeforeOpened()
        {
            if (_multiUserService.Mode == MultiUserMode.Off)
            {
                CurrentPanelMode = _sessionType;
            }

            if (IsInSession)
            {
                CurrentPanelMode = SessionConnectionType.SessionPlayer;
            }

            UpdateActiveHeaderTabs();
        }

        /// <summary>
        /// Local and cloud modes enable every tab and select their own; the session player mode
        /// restores the stored QR path, shows it only when non-empty, and disables the tab of the
        /// other connection kind; settings mode only selects its tab.
        /// </summary>
        public void UpdateHeaderTabs()
        {
            if (CurrentPanelMode == SessionConnectionType.Local)
            {
                ActivateAllTabs();
                SetSelectedTab(LOCAL_SESSION_TAB_INDEX);

                ActivateSessionIdFields(false);
                ActivateQrPathDisplay(false);
                return;
            }

            if (CurrentPanelMode == SessionConnectionType.Cloud)
            {
                ActivateAllTabs();
                SetSelectedTab(CLOUD_SESSION_TAB_INDEX);

                ActivateSessionIdFields(true);
                ActivateAutoAcceptToggle(false);

                return;
            }

            if (CurrentPanelMode == SessionConnectionType.SessionPlayer)
            {
                UpdateQrCodeFilePathInUi(LastQrCodePath);
                if (string.IsNullOrEmpty(LastQrCodePath))
                {
                    ActivateQrPathDisplay(false);
                }
                else
                {
                    ActivateQrPathDisplay(true);
                }
                // When the session is neither local nor cloud, only the QR path display is
                // updated.
                if (_multiUserService.IsLocalSession)
                {
                    DeactivateTab(CLOUD_SESSION_TAB_INDEX);
                    SetSelectedTab(LOCAL_SESSION_TAB_INDEX);

                    ActivateSessionIdFields(false);
                    ActivateAutoAcceptToggle(true);
                }
                else if (_multiUserService.IsCloudSession)
                {
                    DeactivateTab(LOCAL_SESSION_TAB_INDEX);
                    SetSelectedTab(CLOUD_SESSION_TAB_INDEX);

                    ActivateSessionIdFields(true);
                    ActivateAutoAcceptToggle(false);
                }
            }
            else if (CurrentPanelMode == SessionConnectionType.SessionSettings)
            {
                SetSelectedTab(SESSION_SETTINGS_TAB_INDEX);
            }
        }

        /// <summary>
        /// Panel containers are pushed to the element only while the window is open; the tab
        /// refresh always runs, and each UI helper skips missing controllers.
        /// </summary>
        private void UpdateActiveHeaderTabs()
        {
            UpdateHeaderTabs();

            if (this.IsOpen)
            {
                ElementController?.UpdatePanelModeContainers(PanelContainers);
            }
        }

        /// <summary>
        /// Cloud and Local are remembered in _sessionType for when a session ends; Off restores
        /// that remembered type as the panel mode. The target is then the session player panel
        /// during a session, otherwise the service's mode picks Cloud or Local. Example: switching
        /// from cloud to Off sets the panel to Cloud, then, if the service now reports Off, the
        /// target is Local and ChangeSessionMode switches to it.
        /// </summary>
        private void MultiUser_ModeChanged(MultiUserMode newMultiUserMode)
        {
            switch (newMultiUserMode)
            {
                case MultiUserMode.Cloud:
                    _sessionType = SessionConnectionType.Cloud;
                    break;
                case MultiUserMode.Local:
                    _sessionType = SessionConnectionType.Local;
                    break;
                case MultiUserMode.Off:
                    CurrentPanelMode = _sessionType;
                    break;
            }

            SessionConnectionType newSessionMode = SessionConnectionType.SessionPlayer;
            if (!IsInSession)
            {
                newSessionMode = _multiUserService.Mode == MultiUserMode.Cloud
                    ? SessionConnectionType.Cloud
                    : SessionConnectionType.Local;
            }

            ChangeSessionMode(newSessionMode);
        }

        /// <summary>
        /// Does nothing when the mode is unchanged. The visible panel is switched only while open,
        /// but CurrentPanelMode is always stored so the next open starts in the new mode.
        /// </summary>
        public void ChangeSessionMode(SessionConnectionType newSessionMode)
        {
            if (CurrentPanelMode == newSessionMode)
            {
                return;
            }

            if (IsOpen)
            {
                ChangePanelMode(newSessionMode);
            }

            CurrentPanelMode = newSessionMode;

            UpdateActiveHeaderTabs();
        }

        private void MultiUser_SessionClosed()
        {
            UpdateWhenSessionEnded();
        }

        private void MultiUser_Disconnected()
        {
            UpdateWhenSessionEnded();
        }

        /// <summary>
        /// Shared by the session closed and disconnected events. The QR path is cleared and the
        /// panel returned to the remembered session type only while open; tabs are refreshed either
        /// way, and the QR manager's files are cleaned up last.
        /// </summary>
        private void UpdateWhenSessionEnded()
        {
            _sessionInfo = null;

            CalnoDex.DebugLog("Session ended. Updating session window.", this);


            if (IsOpen)
            {
                UpdateQrCodeFilePathInUi("");
                ActivateQrPathDisplay(false);
                ChangePanelMode(_sessionType);
            }

            UpdateActiveHeaderTabs();

            _sessionQrCodeManager.CleanUpFilesAsync();
        }

        /// <summary>
        /// The session is stored before switching panels; creating a session always prepares a QR
        /// code.
        /// </summary>
        private async void MultiUser_SessionCreated(SessionInfo sessionInfo)
        {
            _sessionInfo = sessionInfo;

            ActivateSessionPlayerPanel();

            await _sessionQrCodeManager.PrepareSessionQrCode();
        }

        private async void MultiUser_SessionJoined(SessionInfo sessionInfo)
        {
            _sessionInfo = sessionInfo;

            ActivateSessionPlayerPanel();

            // Joined local sessions get no QR code prepared; all other joins do.
            if (!_multiUserService.IsLocalSession)
            {
                await _sessionQrCodeManager.PrepareSessionQrCode();
            }
        }

        public void UpdateQrCodeFilePathInUi(string newQrFilePath)
        {
            // Stored before the UI check, so the path survives a missing panel and
            // UpdateHeaderTabs can reapply it.
            LastQrCodePath = newQrFilePath;

            // In case this method gets called before the UI gets initialized, the logic can be skipped in order
            // to avoid having Null reference issues
            if (_userPanelMediator == null || _userPanelMediator.SessionPanelController == null)
            {
                return;
            }

            _userPanelMediator.SessionPanelController.UpdateSessionQrFilePath(newQrFilePath);
        }

        public void ActivateAutoAcceptToggle(bool isVisible)
        {
            // In case this method gets called before the UI gets initialized, the logic can be skipped in order
            // to avoid having Null reference issues
            if (_userPanelMediator == null || _userPanelMediator.SessionPanelController == null)
            {
                return;
            }

            _userPanelMediator.SessionPanelController.ActivateAutoAcceptToggle(isVisible);
        }

        public void ActivateQrPathDisplay(bool isEnabled)
        {
            // In case this method gets called before the UI gets initialized, the logic can be skipped in order
            // to avoid having Null reference issues
            if (_userPanelMediator == null || _userPanelMediator.SessionPanelController == null)
            {
                return;
            }

            _userPanelMediator.SessionPanelController.ActivateQrPathDisplay(isEnabled);
        }

        private void ActivateSessionIdFields(bool isEnabled)
        {
            // In case this method gets called before the UI gets initialized, the logic can be skipped in order
            // to avoid having Null reference issues
            if (_userPanelMediator == null || _userPanelMediator.SessionPanelController == null)
            {
                return;
            }

            _userPanelMediator.SessionPanelController.ActivateSessionIdFields(isEnabled);
        }

        /// <summary>
        /// Shared by create and join: switches to the session player panel, drops any remaining
        /// queued addresses, refreshes tabs, and asks the controller to disable the other session
        /// mode button.
        /// </summary>
        private void ActivateSessionPlayerPanel()
        {
            SessionConnectionType panelMode = SessionConnectionType.SessionPlayer;

            if (IsOpen)
            {
                ChangePanelMode(panelMode);
            }

            CurrentPanelMode = panelMode;

            _pendingConnectionAddresses.Clear();

            UpdateActiveHeaderTabs();
            _sessionWindowController?.DeactivateExcludedSessionModeButton();
        }

        private void ActivateAllTabs()
        {
            var controller = _sessionWindowController;
            if (controller is null)
            {
                return;
            }

            controller.ActivateAllTabs();
        }

        private void DeactivateAllTabs()
        {
            var controller = _sessionWindowController;
            
            if (controller is null)
            {
                return;
            }

            controller.DeactivateAllTabs();
        }

        private void SetSelectedTab(int index)
        {
            var controller = _sessionWindowController;
            
            if (controller is null)
            {
                return;
            }

            controller.SetSelectedTab(index);
        }

        /// <summary>
        /// Requests a join to the oldest queued address; an empty queue sends no request.
        /// </summary>
        public void ConnectWithPendingIpAddresses()
        {
            if (_pendingConnectionAddresses.Count == 0)
            {
                return;
            }

            var sessionInfo = new SessionInfo(_pendingConnectionAddresses.Dequeue());
            _multiUserService.RequestJoinSession(sessionInfo);
        }

        public bool IsQrCodeFileExisting()
        {
            return _sessionQrCodeManager.IsQrCodeFileExisting();
        }

        public void JoinSessionByQrCodeScanner()
        {
            _sessionQrCodeManager.JoinSessionByQrCodeScanner();
        }

        public void JoinSessionByQrCodeFromFile()
        {
            _sessionQrCodeManager.JoinSessionByQrCodeFromFile();
        }

        /// <summary>
        /// Shows the inspector-assigned cloud notification; the local variant below does the same
        /// with its own container.
        /// </summary>
        public void NotifyInvalidCloudSessionCode()
        {
            _notificationService.CreateNotification(_qrCodeInvalidForCloudSession);
        }

        public void NotifyInvalidLocalSessionCode()
        {
            _notificationService.CreateNotification(_qrCodeInvalidForLocalSession);
        }

        public void ClearIpList()
        {
            _pendingConnectionAddresses.Clear();
        }

        public void AddIpAddress(SerializedIpAddress ipAddress)
        {
            _pendingConnectionAddresses.Enqueue(ipAddress);
        }

        /// <summary>
        /// Base teardown runs first, then events are unhooked, then QR files are cleaned up; the
        /// null check covers a handler whose manager was never created.
        /// </summary>
        protected override void OnDestroy()
        {
            base.OnDestroy();

            DeregisterEvents();

            _sessionQrCodeManager?.CleanUpFilesAsync();
        }

        /// <summary>
        /// Unity calls this when the application quits; QR files are cleaned up if the manager
        /// exists.
        /// </summary>
        void OnApplicationQuit()
        {
            if (_sessionQrCodeManager is not null)
            {
                _sessionQrCodeManager?.CleanUpFilesAsync();
            }
        }

        private void DeactivateTab(int index)
        {
            var controller = _sessionWindowController;
            if (controller is null)
            {
                return;
            }

            controller.DeactivateTab(index);
        }
    }
}

/*
 * Generic base for session panel mediators. Initialize picks the active controller from the
 * configured GUI containers. Once all services are registered, the mediator takes the multi-user
 * service and forwards its connection-state changes to that controller. Open and close calls,
 * content parents and the action set pass through to the controller or to the subclass, which also
 * supplies the mode and how the panel is activated. An optional asset profile maps connection
 * states to icon materials and localized labels.
 */
using System.Collections.Generic;
using CalriNia.ARES.GlobalGUI.MultiPanelWindow;
using CalriNia.ARES.Systems.SceneManagement;
using CalriNia.VeldeLin.Core.Application;
using CalriNia.VeldeLin.Core.GUI;
using CalriNia.VeldeLin.Core.Services;
using CalriNia.Services.MultiUser;
using UnityEngine;
using Zenject;

namespace CalriNia.ARES.Systems.MultiUser.SessionHandler
{
    /// <summary>
    /// TguiController receives content, connection states and open/close calls; TAction is what
    /// SetGuiActions returns.
    /// </summary>
    public abstract class
        BaseSessionPanelMediator<TAction, TguiContainer, TguiController> : BasePanelMediator
        where TAction : BaseSessionGUIActions
        where TguiContainer : BaseSessionPanelGUIContainer
        where TguiController : ISessionPanelController
    {
        [Inject] private SessionWindowHandler      _sessionWindowHandler;
        [Inject] private SceneViewManager _sceneViewManager;

        [SerializeField] private SessionPanelConnectionStateAssets _connectionStateAssets;

        [Header("Settings")]
        [SerializeField]
        [Tooltip("List of GUIContainers for configuring different GUI settings for different target devices")]
        protected List<TguiContainer> GUIContainers;

        /// <summary>
        /// The ?. calls tolerate null here, but OpenGUI and CloseGUI call it directly and need
        /// Initialize to have set it.
        /// </summary>
        protected  TguiController                 ActiveController;
        /// <summary>
        /// Null until OnAllServicesRegistered runs, so OpenGUI and MultiUserModel need that to have
        /// happened first.
        /// </summary>
        protected  MultiUserService                MultiUserService;
        /// <summary>
        /// Set by OpenGUI and CloseGUI; left unchanged when OpenGUI redirects to the session
        /// player.
        /// </summary>
        private    bool                              _isPanelActive;

        protected abstract MultiUserMode MultiUserMode { get; }
        protected abstract TAction       SetBaseSessionGUIActions();

        protected SessionWindowHandler SessionWindowHandler => _sessionWindowHandler;
        protected SceneViewManager     SceneViewManager     => _sceneViewManager;

        protected bool   IsPanelActive => _isPanelActive;
        protected MultiUserModel MultiUserModel => MultiUserService.MultiUserModel;

        protected ICalriNiaNotificationService NotificationService => CalnoDex.NotificationService;

        public override void PassContentToController(Transform contentParent)
        {
            ActiveController?.PassContentBody(contentParent);
        }

        public override void Initialize()
        {
            base.Initialize();
            // Only the controller output is kept; the other two out values are discarded.
            InitializeGuiParameters<TguiContainer, TAction, TguiController>(GUIContainers, out _, out _,
                                                                            out ActiveController);
        }

        protected override void OnAllServicesRegistered(CalnoDex.ServiceRegistryEventArgs eventArgs)
        {
            base.OnAllServicesRegistered(eventArgs);

            // The cast throws InvalidCastException if the registered ICalriNiaMultiUserService is
            // not a MultiUserService.
            MultiUserService = (MultiUserService)CalnoDex.GetService<ICalriNiaMultiUserService>();
            // From here on, each state change reaches the active controller, if one is set.
            MultiUserService.ConnectionStateChanged += MultiUserService_ConnectionStateChanged;
        }

        public override CalriNiaGUIActions SetGuiActions()
        {
            return SetBaseSessionGUIActions();
        }

        private void UpdateConnectionStateChanged(ConnectionState state)
        {
            ActiveController?.UpdateConnectionState(state);
        }

        public override void OpenGUI()
        {
            // While in a session, the local and cloud panels do not open. The window switches to
            // session player mode and refreshes its header tabs instead, so none of the open steps
            // below run.
            if (MultiUserService.IsInSession)
            {
                if (this is LocalSessionPanelMediator or CloudSessionPanelMediator)
                {
                    _sessionWindowHandler.ChangePanelMode(SessionConnectionType.SessionPlayer);
                    _sessionWindowHandler.UpdateHeaderTabs();

                    return;
                }
            }

            base.OpenGUI();
            _isPanelActive = true;
            ActiveController.OpenGUI();
            SetPanelActive(true);
        }

        public override void CloseGUI()
        {
            base.CloseGUI();
            _isPanelActive = false;
            ActiveController.CloseGui();
            SetPanelActive(false);
        }
        
        protected abstract void SetPanelActive(bool isActive);

        private void MultiUserService_ConnectionStateChanged(ConnectionState state)
        {
            UpdateConnectionStateChanged(state);
        }

        /// <summary>
        /// Returns null when no profile is assigned (Unity's object check also treats a destroyed
        /// asset as missing) or when the state has no entry.
        /// </summary>
        protected Material Gui_GetConnectionStateMaterial(ConnectionState state)
        {
            if (!_connectionStateAssets)
            {
                return null;
            }

            if (!_connectionStateAssets.ConnectionIconMaterial.TryGetValue(state, out var connectionStateIconMaterial))
            {
                return null;
            }

            return connectionStateIconMaterial;
        }

        /// <summary>
        /// Same lookup as the material getter, but for the localized label.
        /// </summary>
        protected UnityEngine.Localization.LocalizedString Gui_GetConnectionStateLocaId(ConnectionState state)
        {
            if (!_connectionStateAssets)
            {
                return null;
            }

            if (!_connectionStateAssets.ConnectionLocaID.TryGetValue(state, out var connectionStateIconMaterial))
            {
                return null;
            }

            return connectionStateIconMaterial;
        }

        protected virtual void JoinSessionByQrCode()
        {
            // Only on the Windows player or editor is an existing session text file preferred;
            // joining from it consumes the file.
            if ((Application.platform == RuntimePlatform.WindowsPlayer) ||
                (Application.platform == RuntimePlatform.WindowsEditor))
            {
                if (_sessionWindowHandler.IsQrCodeFileExisting())
                {
                    _sessionWindowHandler.JoinSessionByQrCodeFromFile();
                    return;
                }
            }

            // All other platforms, and Windows without the file, use the QR scanner.
            _sessionWindowHandler.JoinSessionByQrCodeScanner();
        }
    }
}

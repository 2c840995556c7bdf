/*
 * Tab mediator for the server status overlay, linking the injected preparation mediator to the
 * status panel's controller. InitializeSelf subscribes to the panel-opened event and to connection
 * and signaling port changes, builds the controller from the first GUI container, hands it the
 * status display configs and pushes the current IP list. GUI events come back through the actions
 * from SetGuiActions: choosing an address builds a QR code for it, and a status request reports
 * the current connection status. OnDestroy removes the three subscriptions.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Cysharp.Threading.Tasks;
using CalriNia.ARES.Systems.AppInitialization;
using CalriNia.ARES.Systems.QRCode;
using CalriNia.VeldeLin.Core.GUI;
using UnityEngine;
using Zenject;

namespace CalriNia.ARES.Systems.IsarIntegration
{
    public class IsarOverlayServerStatusHandler : IsarOverlayTabMediator
    {

        [SerializeField] private Color _qrCodeDataColor = Color.black;
        [SerializeField] private Color _qrCodeBackgroundColor = Color.white;

        /// <summary>
        /// Per-status display settings that the panel matches by Status when showing the connection
        /// state.
        /// </summary>
        [SerializeField] private List<ConnectionStatusPanelContainer> _statusInformationPanel =
            new List<ConnectionStatusPanelContainer>();
        
        [Inject] private IsarPreparationMediator _isarPreparation = default;
        
        private IIsarOverlayServerStatusHandlerGUIController _serverStatusGuiController = default;
        private IsarOverlayPanelHandlerGUIContainer _guiContainer = default;
        
        public ReadOnlyCollection<ConnectionStatusPanelContainer> StatusInformationPanel
            => _statusInformationPanel.AsReadOnly();
        
        protected override IIsarOverlayPanelHandlerGUIController GUIElementGUIController => _serverStatusGuiController;
        
        /// <summary>
        /// Kept here rather than on the panel, which reads it when it is initialized to restore
        /// whether the QR view was open.
        /// </summary>
        public bool IsQrPanelOpened { get; private set; }
        
        protected override void InitializeSelf()
        {
            base.InitializeSelf();
            OpenedGui += OnServerStatusPanelOpened;
            
            _isarPreparation.OnConnectionChanged += SetConnectionStatus;
            
            // First throws when no container is configured; only the first one is used.
            _guiContainer = _GUIContainers.First();
            IsarOverlayServerStatusHandlerActions actions = default;
            InitializeGuiParameters(_guiContainer, out _guiContainer, out actions, out _serverStatusGuiController);
            // Must follow InitializeGuiParameters, which assigns the controller used here.
            _serverStatusGuiController.InitializeConnectionStatusInformation(StatusInformationPanel);

            _isarPreparation.SignalingPortChanged += IsarPreparation_SignalingPortChanged;
            UpdateIpAddressUi();
        }

        public void SetQrPanelOpenState(bool isOpen)
        {
            IsQrPanelOpened = isOpen;
        }
        
        private async void IsarPreparation_SignalingPortChanged()
        {
            // Moves the rest of the method onto Unity's main thread, whichever thread raised the
            // port change, before the UI is touched.
            await UniTask.SwitchToMainThread();
            UpdateIpAddressUi();
        }

        protected override void UpdateIpAddressUi()
        {
            _serverStatusGuiController.UpdateIPAddresses(IpContainers, _isarPreparation.AssignedSignalingPort);
        }

        public override CalriNiaGUIActions SetGuiActions()
        {
            return new IsarOverlayServerStatusHandlerActions
            {
                CloseGUI = CloseGUI,
                OnServerRenamePressed = OnServerRename,
                RequestConnectionState = OnConnectionStateRequested,
                OnIpSelected = Gui_SelectedIp
            };
        }

        private void Gui_SelectedIp(IPAddressIdentificationContainer container)
        {
            var data = container.IPAddress;

            if (_isarPreparation != null)
            {
                data = container.IPAddress + ":" + _isarPreparation.AssignedSignalingPort;
            }
            
            var qrInfo = new QrCodeDescription
            {
                QrText = data,
                ForegroundColor = _qrCodeDataColor,
                BackgroundColor = _qrCodeBackgroundColor
            };
            
            var texture = CreateTexture(qrInfo);

            _serverStatusGuiController.SetQrCodeTextureAndText(texture, data);
        }

        private Texture2D CreateTexture(QrCodeDescription qrInfo)
        {
            return QRCodeCreation.QrGenerator.EncodeString(qrInfo.QrText, qrInfo.ForegroundColor, qrInfo.BackgroundColor);
        }

        private void SetConnectionStatus(IsarConnectionStatus status)
        {
            // The null-conditional call ignores connection changes that arrive before the
            // controller exists.
            _serverStatusGuiController?.SetConnectionStatus(status, _isarPreparation.SpaceClientVersion);
        }
        
        private void OnServerStatusPanelOpened(object sender, ICalriNiaGUIElement e)
        {
            // With no usable address the panel reports Offline as soon as it opens.
            if (IpContainers.Count == 0)
            {
                SetConnectionStatus(IsarConnectionStatus.Offline);
            }
        }

        private void OnServerRename(string serverName)
        {
        }

        private void OnConnectionStateRequested()
        {
            SetConnectionStatus(_isarPreparation.ConnectionStatus);
        }
        
        protected override void OnDestroy()
        {
            OpenedGui -= OnServerStatusPanelOpened;
            _isarPreparation.OnConnectionChanged -= SetConnectionStatus;
            _isarPreparation.SignalingPortChanged -= IsarPreparation_SignalingPortChanged;
        }
    }
}

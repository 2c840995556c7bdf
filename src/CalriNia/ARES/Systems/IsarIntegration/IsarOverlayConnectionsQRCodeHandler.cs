/*
 * Runs the connections QR code tab. It sets up its GUI controller, shows the device's IP addresses
 * with the signaling port assigned by the preparation mediator, and refreshes them whenever that
 * port changes. Picking an address in the dropdown encodes "address:port" into a QR code texture
 * with the configured colors, which is then shown on the panel. It unsubscribes from the port
 * event when destroyed.
 */
using System.Linq;
using CalriNia.VeldeLin.Core.GUI;
using UnityEngine;
using Zenject;
using System.Net;
using CalriNia.ARES.Systems.AppInitialization;
using Cysharp.Threading.Tasks;
using CalriNia.ARES.QRCodeCreation;
using CalriNia.ARES.Systems.QRCode;

namespace CalriNia.ARES.Systems.IsarIntegration
{
    public class IsarOverlayConnectionsQRCodeHandler : IsarOverlayTabMediator
    {
        [Inject]
        private IsarPreparationMediator _isarPreparation;
        
        [SerializeField]
        private Color _qrCodeDataColor = Color.black;

        [SerializeField]
        private Color _qrCodeBackgroundColor = Color.white;
        
        private IIsarOverlayConnectionsQRCodeHandlerGUIController _overlayGuiController;
        protected override IIsarOverlayPanelHandlerGUIController GUIElementGUIController => _overlayGuiController;
        
        private IsarOverlayPanelHandlerGUIContainer _guiContainer;

        protected override void InitializeSelf()
        {
            // Unlike the About handler, this one lets the base class initialize first.
            base.InitializeSelf();
            
            _guiContainer = _GUIContainers.First();
            InitializeGuiParameters(_guiContainer, out _guiContainer, out IsarOverlayConnectionsQRCodeHandlerActions _, out _overlayGuiController);
            // Subscribes before the first refresh, so a port change at any later point updates the
            // list.
            _isarPreparation.SignalingPortChanged += IsarPreparation_SignalingPortChanged;
            UpdateIpAddressUi();
        }
        
        /// <summary>
        /// The event may be raised off the main thread, so this switches to it before touching
        /// Unity UI. Being async void, any exception thrown here is not returned to the caller.
        /// </summary>
        private async void IsarPreparation_SignalingPortChanged()
        {
            await UniTask.SwitchToMainThread();
            UpdateIpAddressUi();
        }
        
        protected override void UpdateIpAddressUi()
        {
            // The dropdown rows and the QR text both use AssignedSignalingPort.
            _overlayGuiController.UpdateIPAddresses(IpContainers, _isarPreparation.AssignedSignalingPort);
        }

        public override CalriNiaGUIActions SetGuiActions()
        {
            return new IsarOverlayConnectionsQRCodeHandlerActions()
            {
                CloseGUI = Gui_Closed,
                OnIpSelected = Gui_SelectedIp
            };
        }

        private void Gui_Closed()
        {
            CloseGUI();
        }

        private void Gui_SelectedIp(IPAddressIdentificationContainer container)
        {
            var infoString = container.IPAddress;
            if(_isarPreparation != null)
            {
                infoString = container.IPAddress + ":" +
                             _isarPreparation.AssignedSignalingPort;
            }

            var description = new QrCodeDescription()
            {
                QrText = infoString,
                ForegroundColor = _qrCodeDataColor,
                BackgroundColor = _qrCodeBackgroundColor
            };
            
            var texture = CreateTexture(description);
            _overlayGuiController.SetQRCodeTexture(texture);
        }


        private Texture2D CreateTexture(QrCodeDescription qrInfo)
        {
            // Encodes the text with the chosen foreground and background colors into a new
            // texture.
            return QrGenerator.EncodeString(qrInfo.QrText, qrInfo.ForegroundColor, qrInfo.BackgroundColor);
        }
        
        protected override void OnDestroy()
        {
            // Unsubscribing stops the mediator from calling into this destroyed handler.
            _isarPreparation.SignalingPortChanged -= IsarPreparation_SignalingPortChanged;
        }
    }
}

/*
 * Server status panel with an address dropdown that drives the QR code, a server name field with a
 * rename button, a connection status icon and label, a version comparison, and a QR view that can
 * be opened and closed. Initialize wires the UI listeners and restores the QR view state from the
 * scene's server status handler. The controller then feeds data in through SetIPAddresses,
 * InitializeStatusPanel, SetConnectionStatus and SetQrCodeTextureAndText. Selecting an address
 * raises OnIpSelected, and the rename button raises OnServerRenamePressed with the latest field
 * text.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using CalriNia.VeldeLin.Definitions.UserInterface;
using Sirenix.Utilities;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UtilityBox;

namespace CalriNia.ARES.Systems.IsarIntegration
{
    public class IsarOverlayServerStatusHandlerPanel : IsarOverlayPanel
    {
        [SerializeField] private TMP_Dropdown _ipDropDown = default;
        [SerializeField] private TMP_InputField _inputField = default;
        [SerializeField] private CalriNiaAction _renameServerButton = default;
        [SerializeField] private Image _connectedStatusIcon = default;
        [SerializeField] private TMP_Text _connectedStatusText = default;
        [SerializeField] private GameObject _versionInfoParent = default;
        [SerializeField] private TMP_Text _serverClientVersionText = default;
        [SerializeField] private TMP_Text _updateText = default;
        [SerializeField] private Button _openQrPanelButton = default;
        [SerializeField] private RawImage _qrRawImage = default;
        [SerializeField] private Button _closeQrPanelButton = default;
        [SerializeField] private GameObject _qrCodePanel = default;
        [SerializeField] private TextMeshProUGUI _qrPanelIpAddress = default;
        [SerializeField] private RawImage _qrRawImageZoom = default;
        
        private IsarOverlayServerStatusHandlerGUIProfile _profile = default;
        private IsarOverlayServerStatusHandlerActions _actions = default;
        private ReadOnlyCollection<ConnectionStatusPanelContainer> _statusInformationPanel = default;
        private string _newServerName = default;
        private ReadOnlyCollection<IPAddressIdentificationContainer> _ipAddressIdentificationContainers = default;
        private IsarOverlayServerStatusHandler _serverStatusHandler = default;
        /// <summary>
        /// Both templates are captured from the labels' initial text on the first connected status
        /// that carries a version, so later formatting always starts from the original format
        /// string rather than from already formatted text.
        /// </summary>
        private string _serverClientVersionTemplate = default;
        private string _updateTextTemplate = default;

        public void Initialize(IsarOverlayServerStatusHandlerGUIProfile profile, IsarOverlayServerStatusHandlerActions actions)
        {
            _actions = actions;
            // Returns null when no such handler is in the scene, which is why every use below is
            // null-checked.
            _serverStatusHandler = FindObjectOfType<IsarOverlayServerStatusHandler>();
            
            // initialize the transition button
            _renameServerButton.SetAction(RenameServerButton_Clicked);
            
            _inputField.onValueChanged.AddListener(ServerNameField_ValueChanged);
			
            // Has no effect if InitializeStatusPanel has not run yet, because the status list is
            // then null and no display profile is found.
            SetConnectionStatus(IsarConnectionStatus.Disconnected);
            
            _openQrPanelButton.onClick.AddListener(OpenQrPanelButton_Clicked);
            _closeQrPanelButton.onClick.AddListener(CloseQrPanelButton_Clicked);
            
            _ipDropDown.onValueChanged.AddListener(IpDropdown_ValueChanged);

            // An initial selection is raised here only when addresses arrived before Initialize;
            // otherwise SetIPAddresses raises it later.
            if (!_ipAddressIdentificationContainers.IsNullOrEmptyList())
            {
                UpdateSelectedIp(0);
            }
            
            if (_serverStatusHandler != null)
            {
                var isQrPanelOpened = _serverStatusHandler.IsQrPanelOpened;
                _qrCodePanel.SetActive(isQrPanelOpened);
            }
        }

        private void IpDropdown_ValueChanged(int id)
        {
            UpdateSelectedIp(id);
        }

        private void UpdateSelectedIp(int id)
        {
            // The id must index the current list; dropdown options are built in the same order, so
            // a dropdown index maps directly to a container.
            var container = _ipAddressIdentificationContainers[id];
            _actions?.OnIpSelected?.Invoke(container);
        }

        public void SetQrCodeTextureAndText(Texture2D texture, string ipAddress)
        {
            // The panel image and its zoomed copy share one texture.
            _qrRawImage.texture = _qrRawImageZoom.texture = texture;
            _qrPanelIpAddress.text = ipAddress;
        }

        public override void OnDestroy()
        {
            _openQrPanelButton.onClick.RemoveListener(OpenQrPanelButton_Clicked);
            _closeQrPanelButton.onClick.RemoveListener(CloseQrPanelButton_Clicked);

            if (_ipDropDown != null)
            {
                _ipDropDown.onValueChanged.RemoveListener(IpDropdown_ValueChanged);
            }
            
            if (_inputField != null)
            {
                _inputField.onValueChanged.RemoveListener(ServerNameField_ValueChanged);

            }
            if (_renameServerButton != null)
            {
                _renameServerButton.RemoveAction(RenameServerButton_Clicked);
            }
        }

        private void OpenQrPanelButton_Clicked()
        {
            _qrCodePanel.SetActive(true);

            if (_serverStatusHandler != null)
            {
                _serverStatusHandler.SetQrPanelOpenState(true);
            }
        }

        private void CloseQrPanelButton_Clicked()
        {
            _qrCodePanel.SetActive(false);
            
            if (_serverStatusHandler != null)
            {
                _serverStatusHandler.SetQrPanelOpenState(false);
            }
        }

        public void SetServerName(string serverName)
        {
            _newServerName = serverName;
            // Updates the field without firing onValueChanged, so the cached name is set directly
            // instead.
            _inputField.SetTextWithoutNotify(_newServerName);
        }
		
        public void InitializeStatusPanel(ReadOnlyCollection<ConnectionStatusPanelContainer> statusInformationPanel)
        {
            _statusInformationPanel = statusInformationPanel;
        }
		
        public void SetConnectionStatus(IsarConnectionStatus status, Version clientAppVersion = null)
        {
            // Takes the first display config whose Status matches; with no configs or no match
            // nothing on the panel changes.
            var displayProfile = _statusInformationPanel?.FirstOrDefault(c => c.Status == status);
            if (displayProfile == null)
            {
                return;
            }

            var isConnected = displayProfile.Status == IsarConnectionStatus.Connected;
            
            if (_connectedStatusText)
            {
                AddLocaIDToLocalizedContent(_connectedStatusText.gameObject, displayProfile.LocalizedString);
            }
            
            if (_connectedStatusIcon)
            {
                _connectedStatusIcon.color = displayProfile.StatusColor;
            }

            if (isConnected)
            {
                // Once connected, the QR view is hidden.
                _qrCodePanel.SetActive(false);
            }
            
            if (isConnected && clientAppVersion != null)
            {
                var serverAppVersion = Version.Parse(Application.version);
                // Both versions are reduced to Major.Minor.Build with revision 0; Build is -1 when
                // a version has only two parts, and Math.Max turns it into 0, so 1.2 and 1.2.0
                // compare equal.
                serverAppVersion = new Version(serverAppVersion.Major, serverAppVersion.Minor, Math.Max(0, serverAppVersion.Build), 0);
                clientAppVersion = new Version(clientAppVersion.Major, clientAppVersion.Minor, Math.Max(0, clientAppVersion.Build), 0);
                
                // Negative means the local server version is older than the client's, positive
                // means newer, and zero means equal.
                var versionIndicator = serverAppVersion.CompareTo(clientAppVersion);
                
                // set the connected client version info and also the local server version info to the panel
                // feed the data to localized content
                if (_serverClientVersionTemplate == null)
                {
                    _serverClientVersionTemplate = _serverClientVersionText.text;
                }
                if (_updateTextTemplate == null)
                {
                    _updateTextTemplate = _updateText.text;
                }
                // The template receives the server version as {0} and the client version as {1}.
                _serverClientVersionText.text = string.Format(_serverClientVersionTemplate, 
                    serverAppVersion, clientAppVersion);

                // Example: server 1.2.0 against client 1.3.0 gives a negative result, so the text
                // names the server as the side to update, in yellow; equal versions change neither
                // the update text nor the info parent's active state.
                if (versionIndicator < 0)
                {
                    _versionInfoParent.SetActive(true);
                    _updateText.text = string.Format(_updateTextTemplate, Application.productName + " Server");
                    _updateText.color = Color.yellow;
                }
                else if (versionIndicator > 0)
                {
                    // A newer server means the client is behind, shown in red.
                    _versionInfoParent.SetActive(true);
                    _updateText.text = string.Format(_updateTextTemplate, Application.productName + " Client");
                    _updateText.color = Color.red;
                }
            }
        }

        public void SetIPAddresses(ReadOnlyCollection<IPAddressIdentificationContainer> ipAddressIdentificationContainers, int ipAddressPort)
        {
            // A null or empty list leaves the previous addresses and dropdown options in place.
            if (ipAddressIdentificationContainers.IsNullOrEmpty())
            {
                return;
            }
            
            _ipAddressIdentificationContainers = ipAddressIdentificationContainers;
            
            var dropDownContent = new List<TMP_Dropdown.OptionData>();

            foreach (var container in _ipAddressIdentificationContainers)
            {
                var data = new TMP_Dropdown.OptionData
                {
                    text = $"{container.IPAddress}:{ipAddressPort} - {container.NetworkInterfaceName}"
                };

                dropDownContent.Add(data);
            }

            _ipDropDown.options = dropDownContent;
            // Keeps the current selection when it still exists and otherwise clamps to the last
            // entry, so a previous value of 3 with two new entries becomes 1. No callback fires
            // here, so the selection is raised explicitly below, which refreshes the QR code even
            // when the index did not change.
            _ipDropDown.SetValueWithoutNotify(Mathf.Min(_ipDropDown.value, dropDownContent.Count - 1));

            if (!_ipAddressIdentificationContainers.IsNullOrEmpty())
            {
                IpDropdown_ValueChanged(_ipDropDown.value);
            }
        }
        
        private void ServerNameField_ValueChanged(string serverName)
        {
            _newServerName = serverName;
        }

        private void RenameServerButton_Clicked()
        {
            OnRenamedServer();
        }

        private void OnRenamedServer()
        {
            // Sends the last text typed or set through SetServerName; it is null if neither has
            // happened.
            _actions.OnServerRenamePressed?.Invoke(_newServerName);
        }
    }
}

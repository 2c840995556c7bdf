/*
 * Shows the device's IP addresses in a dropdown, each with its port and interface name, and
 * displays a QR code image. Any selection, whether made by the user or set by the code, raises
 * OnIpSelected with the matching entry, and the handler answers that by generating the texture
 * shown here. A callback only fires once Initialize has stored the actions.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Sirenix.Utilities;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace CalriNia.ARES.Systems.IsarIntegration
{
    public class IsarOverlayConnectionsQRCodeHandlerPanel : IsarOverlayPanel
    {
        [SerializeField]
        private TMP_Dropdown _ipDropDown;

        [SerializeField]
        private RawImage _qrCodeImage;

        private IsarOverlayConnectionsQRCodeHandlerGUIProfile _profile;
        private IsarOverlayConnectionsQRCodeHandlerActions _actions;
        private ReadOnlyCollection<IPAddressIdentificationContainer> _ipAddressIdentificationContainers;

        public void Initialize(IsarOverlayConnectionsQRCodeHandlerGUIProfile profile, IsarOverlayConnectionsQRCodeHandlerActions actions)
        {
            _profile = profile;
            _actions = actions;

            // Clearing first keeps repeated Initialize calls from registering the listener twice.
            _ipDropDown.onValueChanged.RemoveAllListeners();
            _ipDropDown.onValueChanged.AddListener(OnValueChanged);

            // If addresses arrived before Initialize, entry 0 is reported at once so a QR code
            // appears. If none have arrived, no QR code is produced yet.
            if (!_ipAddressIdentificationContainers.IsNullOrEmpty())
            {
                OnValueChanged(0);
            }
        }

        public void SetIPAddresses(ReadOnlyCollection<IPAddressIdentificationContainer> ipAddressIdentificationContainers, int ipAddressPort)
        {
            // Null or empty input is ignored, and the previous list and options stay.
            if (ipAddressIdentificationContainers.IsNullOrEmpty())
            {
                return;
            }

            _ipAddressIdentificationContainers = ipAddressIdentificationContainers;

            List<TMP_Dropdown.OptionData> options = new List<TMP_Dropdown.OptionData>();
            foreach (var ipAddressIdentificationContainer in _ipAddressIdentificationContainers)
            {
                TMP_Dropdown.OptionData optionData = new TMP_Dropdown.OptionData()
                {
                    text = $"{ipAddressIdentificationContainer.IPAddress}:{ipAddressPort} - {ipAddressIdentificationContainer.NetworkInterfaceName}"
                };
                options.Add(optionData);
            }
            _ipDropDown.options = options;
            // Keeps the selection in range. If index 3 was selected and two options remain, the
            // selection becomes 1. No change event fires here, so the single explicit call below
            // reports it.
            _ipDropDown.SetValueWithoutNotify(Mathf.Min(_ipDropDown.value, options.Count - 1));
            
            if (!_ipAddressIdentificationContainers.IsNullOrEmpty())
            {
                OnValueChanged(_ipDropDown.value);
            }
        }

        public void SetQRCodeTexture(Texture2D texture)
        {
            _qrCodeImage.texture = texture;
        }
        
        private void OnValueChanged(int id)
        {
            // With no actions yet, or no OnIpSelected callback, nothing happens.
            _actions?.OnIpSelected?.Invoke(_ipAddressIdentificationContainers[id]);
        }
    }
}

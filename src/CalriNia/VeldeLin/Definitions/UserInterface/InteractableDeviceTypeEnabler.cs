/*
 * Enables the Interactable on this GameObject only when the platform's remote device type and the
 * active device model both match an entry in _supportedStreamTypes. The check runs on enable, on
 * every XR platform change, and whenever SetSupportedStreamType replaces the list.
 */
using System.Collections.Generic;
using CalriNia.VeldeLin.Core.Application;
using CalriNia.VeldeLin.Core.Platform;
using CalriNia.VeldeLin.Core.Services;
using Microsoft.MixedReality.Toolkit.UI;
using Sirenix.Utilities;
using UnityEngine;

namespace CalriNia.VeldeLin.Definitions.UserInterface
{
    public class InteractableDeviceTypeEnabler : MonoBehaviour
    {
        [SerializeField]
        private List<StreamType> _supportedStreamTypes;
        private ICalriNiaPlatformProvider _platformProvider;
        private Interactable _interactable;

        private void OnEnable()
        {
            _interactable       = GetComponent<Interactable>();
            _platformProvider   = CalnoDex.GetService<ICalriNiaPlatformProvider>();

            _platformProvider.XrPlatformChanged += PlatformProvider_XrPlatformChanged;

            _interactable.IsEnabled = IsSupported();
        }

        public void SetSupportedStreamType(List<StreamType> supportedStreamTypes)
        {
            // Copies the list, so later edits to the caller's list have no effect; a null argument
            // throws from the List constructor. OnEnable must have run first, because
            // _interactable is assigned there.
            _supportedStreamTypes = new List<StreamType>(supportedStreamTypes);

            _interactable.IsEnabled = IsSupported();
        }

        private void OnDisable()
        {
            if (_interactable == null) return;
            _platformProvider.XrPlatformChanged -= PlatformProvider_XrPlatformChanged;
        }
        
        private void PlatformProvider_XrPlatformChanged(object sender, ICalriNiaXRPlatform xrPlatform)
        {
            if (_interactable == null) return;
            _interactable.IsEnabled = IsSupported();
        }

        private bool IsSupported()
        {
            // An unset or empty list leaves the control disabled.
            if (_supportedStreamTypes.IsNullOrEmpty()) return false;
            var currentStreamExtendedType = _platformProvider.MixedRealityPlatform.RemoteDeviceType;
            foreach (var streamType in _supportedStreamTypes)
            {
                // The first entry with a matching stream type decides the result, and later
                // entries with the same type are never checked. If no entry matches, the control
                // is disabled.
                if(streamType.StreamExtendedReality == currentStreamExtendedType)
                {
                    return streamType.SupportedDevices(_platformProvider.MixedRealityPlatform.ActiveXRDevice.XRDeviceModel);
                }
            }
            return false;
        }
        
        private void Apply()
        {
            var isEnabled   = IsSupported();
            _interactable.IsEnabled = isEnabled;
        }
    }
}

/*
 * Turns the Interactable on this GameObject on or off according to whether the active XR device
 * model passes IsFlagSet against the serialized _supportedDeviceModel. OnEnable resolves the
 * Interactable and the platform provider, subscribes to XrPlatformChanged and applies the result
 * at once. Each platform change applies it again. IsEnabled records the outcome for CalriNiaAction
 * to read.
 */
using CalriNia.VeldeLin.Core.Application;
using CalriNia.VeldeLin.Core.Services;
using CalriNia.VeldeLin.Definitions.PlatformProvider;
using CalriNia.VeldeLin.Utilities.EnumUtils;
using Microsoft.MixedReality.Toolkit.UI;
using UnityEngine;

namespace CalriNia.VeldeLin.Definitions.UserInterface
{
    public class InteractableDeviceEnabler : MonoBehaviour
    {
        [SerializeField]
        private DeviceModel _supportedDeviceModel;

        private ICalriNiaPlatformProvider _platformProvider;
        private Interactable _interactable;
        
        /// <summary>
        /// Mirrors the value this component last wrote to Interactable.IsEnabled. CalriNiaAction
        /// combines it with requested states so an unsupported device keeps the control disabled.
        /// </summary>
        public bool IsEnabled { get; private set; }

        /// <summary>
        /// A new value takes effect at the next enable or platform change, not immediately.
        /// </summary>
        public DeviceModel SupportedDeviceModel
        {
            get
            {
                return _supportedDeviceModel;
            }

            set
            {
                _supportedDeviceModel = value;
            }
        }

        private void OnEnable()
        {
            // Requires an Interactable on this GameObject; without one, the assignment below
            // throws.
            _interactable = GetComponent<Interactable>();
            _platformProvider = CalnoDex.GetService<ICalriNiaPlatformProvider>();

            _platformProvider.XrPlatformChanged += PlatformProvider_XrPlatformChanged;

            var deviceModel = _platformProvider.MixedRealityPlatform.ActiveXRDevice.XRDeviceModel;
            _interactable.IsEnabled = Supports(deviceModel);
            // Read back from the Interactable rather than from Supports, so IsEnabled holds what
            // the Interactable actually reports.
            IsEnabled = _interactable.IsEnabled;
        }

        private void OnDisable()
        {
            // _interactable is assigned only in OnEnable, so this skips when OnEnable has not run.
            if (_interactable == null) return;
            _platformProvider.XrPlatformChanged -= PlatformProvider_XrPlatformChanged;
        }

        private void PlatformProvider_XrPlatformChanged(object sender, Core.Platform.ICalriNiaXRPlatform xrPlatform)
        {
            if (_interactable == null) return;
            _interactable.IsEnabled = Supports(xrPlatform.ActiveXRDevice.XRDeviceModel);
            IsEnabled = _interactable.IsEnabled;
        }

        private bool Supports(DeviceModel deviceModel) => _supportedDeviceModel.IsFlagSet(deviceModel);
        
        private void Apply()
        {
            bool isEnabled = Supports(_platformProvider.MixedRealityPlatform.ActiveXRDevice.XRDeviceModel);
            _interactable.IsEnabled = isEnabled;
            IsEnabled = _interactable.IsEnabled;
        }
    }
}

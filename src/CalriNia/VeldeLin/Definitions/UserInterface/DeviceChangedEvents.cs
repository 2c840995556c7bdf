/*
 * Raises one of two UnityEvents to tell listeners whether the active XR device model passes the
 * flag test against the serialized _supportedDeviceModel. Init runs from OnEnable. It gets the
 * platform provider from CalnoDex, subscribes to XrPlatformChanged and fires for the current
 * device at once. Every later platform change fires again for the new device. Each call to Init
 * adds one subscription.
 */
using CalriNia.VeldeLin.Core.Application;
using CalriNia.VeldeLin.Core.Services;
using CalriNia.VeldeLin.Definitions.PlatformProvider;
using UnityEngine;
using UnityEngine.Events;
using UtilityBox;

namespace CalriNia.VeldeLin.Definitions.UserInterface
{
    public class DeviceChangedEvents : MonoBehaviour
    {
        public UnityEvent DeviceSupported;
        public UnityEvent DeviceNotSupported;
        [SerializeField]
        private DeviceModel _supportedDeviceModel;
        private DeviceModel _deviceModel;
        private ICalriNiaPlatformProvider _platformProvider;

        private void OnEnable()
        {
            Init();
        }

        public void Init()
        {
            // Needs the platform provider service to be registered by the time this object is
            // enabled.
            _platformProvider = CalnoDex.GetService<ICalriNiaPlatformProvider>();
            _platformProvider.XrPlatformChanged += PlatformProvider_XrPlatformChanged;

            var deviceModel = _platformProvider.MixedRealityPlatform.ActiveXRDevice.XRDeviceModel;
            EventTrigger(deviceModel);
        }

        private void OnDisable()
        {
            // Skips when Init never ran. Removing a handler that is not subscribed has no effect
            // on a C# event, so OnDestroy repeating this removal changes nothing.
            if (_platformProvider == null) return;
            _platformProvider.XrPlatformChanged -= PlatformProvider_XrPlatformChanged;
        }

        private void OnDestroy()
        {
            if (_platformProvider == null) return;
            _platformProvider.XrPlatformChanged -= PlatformProvider_XrPlatformChanged;
        }
        
        private void PlatformProvider_XrPlatformChanged(object sender, Core.Platform.ICalriNiaXRPlatform xrPlatform)
        {
            EventTrigger(xrPlatform.ActiveXRDevice.XRDeviceModel);
        }

        private void EventTrigger(DeviceModel device)
        {
            _deviceModel = device;

            // Exactly one of the two events fires for each check; either may have no listeners.
            if (Supports(device))
            {
                DeviceSupported?.Invoke();
            }
            else
            {
                DeviceNotSupported?.Invoke();
            }
        }

        private bool Supports(DeviceModel deviceModel) => EnumUtil.IsFlagSet(_supportedDeviceModel, deviceModel);
    }
}

/*
 * Activates or deactivates a set of GameObjects, then invokes a UnityEvent, when the active XR
 * device model passes the flag test against _supportedDeviceModel. It acts once at the lifecycle
 * point chosen by _invokeIn, and again on every XR platform change regardless of that choice.
 * _currentDevice is read in OnEnable and refreshed on each change. Start and OnDisable test that
 * stored value.
 */
using CalriNia.VeldeLin.Core.Application;
using CalriNia.VeldeLin.Core.Services;
using CalriNia.VeldeLin.Definitions.PlatformProvider;
using CalriNia.VeldeLin.Utilities.EnumUtils;
using UnityEngine;
using UnityEngine.Events;
using UtilityBox;

namespace CalriNia.VeldeLin.Definitions.UserInterface
{
    public class SetActiveOnPlatform : MonoBehaviour
    {
        /// <summary>
        /// Selects the single lifecycle callback that performs the change.
        /// </summary>
        private enum InvokeIn
        {
            OnEnable,
            Start,
            OnDisable
        }
        
        [SerializeField]
        private InvokeIn _invokeIn = InvokeIn.Start;

        [SerializeField]
        private DeviceModel _supportedDeviceModel;
        
        [SerializeField]
        private GameObject[] _targetObjects = default;

        [SerializeField] private ActiveState _toState = default;
        
        [SerializeField] private UnityEvent _onEventCallback = default;

        private ICalriNiaPlatformProvider _platformProvider;
        private DeviceModel _currentDevice;

        private void OnEnable()
        {
            _platformProvider = CalnoDex.GetService<ICalriNiaPlatformProvider>();

            _platformProvider.XrPlatformChanged += PlatformProvider_XrPlatformChanged;

            _currentDevice = _platformProvider.MixedRealityPlatform.ActiveXRDevice.XRDeviceModel;
            
            if (IsInsideMethod(InvokeIn.OnEnable) && IsSupports(_currentDevice))
            {
                ProcessActiveState();
            }
        }

        private void Start()
        {
            // Unity calls OnEnable before Start, so _currentDevice is already set here.
            if (IsInsideMethod(InvokeIn.Start) && IsSupports(_currentDevice))
            {
                ProcessActiveState();
            }
        }

        private void OnDisable()
        {
            if (IsInsideMethod(InvokeIn.OnDisable) && IsSupports(_currentDevice))
            {
                ProcessActiveState();
            }
            
            // Relies on OnEnable having set _platformProvider; Unity calls OnDisable only after
            // OnEnable.
            _platformProvider.XrPlatformChanged -= PlatformProvider_XrPlatformChanged;
        }
        
        private void PlatformProvider_XrPlatformChanged(object sender, Core.Platform.ICalriNiaXRPlatform xrPlatform)
        {
            _currentDevice = xrPlatform.ActiveXRDevice.XRDeviceModel;

            // An unsupported device leaves the targets as they are; nothing here reverses an
            // earlier change.
            if (IsSupports(_currentDevice))
            {
                ProcessActiveState();
            }
        }
        
        private bool IsSupports(DeviceModel deviceModel) => EnumExtensions.IsFlagSet(_supportedDeviceModel, deviceModel);

        private bool IsInsideMethod(InvokeIn invokeIn) => _invokeIn == invokeIn;
        
        private void ProcessActiveState()
        {
            ChangeObjectActiveState();
        }
        
        private void ChangeObjectActiveState()
        {
            // With no targets, the callback is skipped as well.
            if (_targetObjects == null || _targetObjects.Length == 0) return;
            
            // Any _toState other than Activate deactivates the targets.
            var isActive = _toState == ActiveState.Activate;
            
            _targetObjects.SetEnabled(isActive);
            
            _onEventCallback?.Invoke();
        }
    }

}

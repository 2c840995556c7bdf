// Stand-in for MRTK2's Microsoft.MixedReality.Toolkit.XRSDK.Input.XRSDKDeviceManager: maps XR SDK input devices to controllers. No XR
// device exists here, so it finds none by itself.
using System.Collections.Generic;
using Microsoft.MixedReality.Toolkit.Input;
using Microsoft.MixedReality.Toolkit.Utilities;
using UnityEngine.XR;

namespace Microsoft.MixedReality.Toolkit.XRSDK.Input
{
    public class XRSDKDeviceManager : BaseInputDeviceManager, IMixedRealityCapabilityCheck
    {
        protected static readonly Dictionary<InputDevice, GenericXRSDKController> ActiveControllers = new Dictionary<InputDevice, GenericXRSDKController>();

        public XRSDKDeviceManager(IMixedRealityInputSystem inputSystem, string name = null, uint priority = DefaultPriority, BaseMixedRealityProfile profile = null)
            : base(inputSystem, name, priority, profile)
        {
        }

        public virtual bool CheckCapability(MixedRealityCapability capability) => false;

        public override IMixedRealityController[] GetActiveControllers()
        {
            var controllers = new IMixedRealityController[ActiveControllers.Count];
            int i = 0;
            foreach (GenericXRSDKController controller in ActiveControllers.Values)
            {
                controllers[i++] = controller;
            }

            return controllers;
        }

        public override void Disable()
        {
            foreach (var entry in new List<InputDevice>(ActiveControllers.Keys))
            {
                RemoveController(entry);
            }

            base.Disable();
        }

        protected virtual GenericXRSDKController GetOrAddController(InputDevice inputDevice)
        {
            if (ActiveControllers.TryGetValue(inputDevice, out GenericXRSDKController existing))
            {
                return existing;
            }

            Handedness handedness = (inputDevice.characteristics & InputDeviceCharacteristics.Left) != 0 ? Handedness.Left
                : (inputDevice.characteristics & InputDeviceCharacteristics.Right) != 0 ? Handedness.Right : Handedness.None;
            SupportedControllerType controllerType = GetCurrentControllerType(inputDevice);
            IMixedRealityPointer[] pointers = RequestPointers(controllerType, handedness);
            IMixedRealityInputSource inputSource = Service?.RequestNewGenericInputSource($"{controllerType} Controller {handedness}", pointers, GetInputSourceType(controllerType));
            // Always builds a plain GenericXRSDKController, while MRTK creates the class mapped to
            // the controller type.
            var controller = new GenericXRSDKController(TrackingState.NotApplicable, handedness, inputSource);
            ActiveControllers.Add(inputDevice, controller);
            Service?.RaiseSourceDetected(controller.InputSource, controller);
            return controller;
        }

        protected virtual void RemoveController(InputDevice inputDevice)
        {
            if (ActiveControllers.TryGetValue(inputDevice, out GenericXRSDKController controller))
            {
                ActiveControllers.Remove(inputDevice);
                Service?.RaiseSourceLost(controller.InputSource, controller);
            }
        }

        protected virtual SupportedControllerType GetCurrentControllerType(InputDevice inputDevice) => SupportedControllerType.GenericUnity;

        protected virtual InputSourceType GetInputSourceType(SupportedControllerType supportedControllerType) => InputSourceType.Controller;

        /// <summary>
        /// Returns no pointers here, while MRTK requests them from the input system's pointer
        /// configuration.
        /// </summary>
        protected virtual IMixedRealityPointer[] RequestPointers(SupportedControllerType controllerType, Handedness controllingHand)
        {
            return System.Array.Empty<IMixedRealityPointer>();
        }
    }
}

/*
 * Extends the MRTK XR SDK device manager so detected XR input devices are wrapped in
 * device-specific controller classes. Enable copies the gesture settings from the input system
 * profile into static properties and per-instance actions. GetOrAddController classifies each
 * device in two ways: GetCurrentControllerType and GetInputSourceType pick its MRTK category, and
 * GetControllerType picks the C# class to create. It then builds, caches and announces a
 * controller for the device. Update runs every frame and, before the base update, hands the stored
 * select action to articulated hands and forces every active controller to be enabled.
 */
using System;
using System.Collections.Generic;
using Calrinia.Stream.Runtime.MRTK;
using Microsoft.MixedReality.Toolkit;
using Microsoft.MixedReality.Toolkit.Input;
using Microsoft.MixedReality.Toolkit.Utilities;
using Microsoft.MixedReality.Toolkit.Windows.Input;
using Microsoft.MixedReality.Toolkit.XRSDK;
using UnityEngine;
using UnityEngine.XR;
using Microsoft.MixedReality.Toolkit.XRSDK.Input;
using Unity.Profiling;
using GenericXRSDKController = Microsoft.MixedReality.Toolkit.XRSDK.Input.GenericXRSDKController;

namespace CalriNia.ARES.Systems.IsarIntegration
{
    [MixedRealityDataProvider(typeof(IMixedRealityInputSystem),
        SupportedPlatforms.WindowsStandalone | SupportedPlatforms.WindowsUniversal | SupportedPlatforms.WindowsEditor, "ARES XRSDK Device Manager", "", "MixedRealityToolkit")]
    public class AresXRSDKDeviceManager : XRSDKDeviceManager
    {
        /// <summary>
        /// Static, so every instance of the manager and any other code share one value, and the
        /// last Enable call to find a gestures profile sets it.
        /// </summary>
        public static WindowsGestureSettings GestureSettings { get; set; }
        public static WindowsGestureSettings NavigationSettings { get; set; }
        public static WindowsGestureSettings RailsNavigationSettings { get; set; }
        public static bool UseRailsNavigation { get; set; }

        /// <summary>
        /// These stay None unless the gestures profile holds an entry of the matching type.
        /// </summary>
        private MixedRealityInputAction holdAction = MixedRealityInputAction.None;
        private MixedRealityInputAction navigationAction = MixedRealityInputAction.None;
        private MixedRealityInputAction manipulationAction = MixedRealityInputAction.None;
        private MixedRealityInputAction selectAction = MixedRealityInputAction.None;
        
        /// <summary>
        /// Wraps GetOrAddController so its time shows under this label in the Unity Profiler.
        /// </summary>
        private static readonly ProfilerMarker GetOrAddControllerPerfMarker = new ProfilerMarker("[MRTK] XRSDKDeviceManager.GetOrAddController");

        public AresXRSDKDeviceManager(IMixedRealityInputSystem inputSystem, string name = null, uint priority = DefaultPriority, BaseMixedRealityProfile profile = null) 
            : base(inputSystem, name, priority, profile)
        {
            // Turns off the base class pointer cache.
            EnablePointerCache = false;
        }

        public override void Enable()
        {
            // With no input system profile this returns before base.Enable, so nothing in the base
            // class is enabled either.
            if (InputSystemProfile == null)
            {
                return;
            }
            MixedRealityGesturesProfile gesturesProfile = InputSystemProfile.GesturesProfile;
            if (gesturesProfile != null)
            {
                var profile = InputSystemProfile.GesturesProfile;
                
                GestureSettings = profile.ManipulationGestures;
                NavigationSettings = profile.NavigationGestures;
                RailsNavigationSettings = profile.RailsNavigationGestures;
                UseRailsNavigation = profile.UseRailsNavigation;

                // Copy gestures settings created in the profile.
                for (int i = 0; i < profile.Gestures.Length; i++)
                {
                    // When the profile lists a gesture type more than once, the last entry wins,
                    // and types other than these four are ignored.
                    var gesture = profile.Gestures[i];
                    switch (gesture.GestureType)
                    {
                        case GestureInputType.Hold:
                            holdAction = gesture.Action;
                            break;
                        case GestureInputType.Manipulation:
                            manipulationAction = gesture.Action;
                            break;
                        case GestureInputType.Navigation:
                            navigationAction = gesture.Action;
                            break;
                        case GestureInputType.Select:
                            selectAction = gesture.Action;
                            break;
                    }
                }
            }
            base.Enable();
        }


        public override bool CheckCapability(MixedRealityCapability capability)
        {
            // Reports support for articulated hands, GGV hands and motion controllers, and for no
            // other capability.
            return capability switch
            {
                MixedRealityCapability.ArticulatedHand => true,
                MixedRealityCapability.GGVHand => true,
                MixedRealityCapability.MotionController => true,
                _ => false
            };
        }

        /// <inheritdoc />
        public override void Update()
        {
            // Runs each frame before base.Update, so hands created since the last frame get the
            // select action read by Enable.
            foreach (var controller in ActiveControllers.Values)
            {
                if (controller is AresXRSDKArticulatedHand articulatedHand)
                {
                    articulatedHand.SelectAction = selectAction;
                }
                controller.Enabled = true;
            }
            base.Update();
        }

        /// <summary>
        /// Gets the controller type based on <see cref="UnityEngine.XR.InputDevice"/>
        /// </summary>
        private Type GetControllerType(InputDevice inputDevice)
        {
            // A Left device loses its first five characters and a Right device its first six, and
            // the remaining text is matched against the known names. For example, a right-hand
            // device whose name is a six-character prefix followed by "Quest Hand" maps to
            // AresXRSDKArticulatedHand.
            var deviceName = inputDevice.name;

            if (inputDevice.characteristics.IsMaskSet(InputDeviceCharacteristics.Left))
            {
                deviceName = deviceName.Remove(0, 5);
            }
            else if (inputDevice.characteristics.IsMaskSet(InputDeviceCharacteristics.Right))
            {
                deviceName = deviceName.Remove(0, 6);
            }

            // Any name not listed here falls back to the generic MRTK XR SDK controller.
            return deviceName switch
            {
                "Quest 2 Controller" => typeof(MetaQuest2Controller),
                "Quest Pro Controller" => typeof(MetaQuestProController),
                "Quest 3 Controller" => typeof(MetaQuest3Controller),
                "Magic Leap 2 Controller" => typeof(SpaceMagicLeap2Controller),
                "Hololens Hand" or "Quest Hand" or "Magic Leap 2 Hand" => typeof(AresXRSDKArticulatedHand),
                _ => typeof(GenericXRSDKController)
            };
        }

        protected override InputSourceType GetInputSourceType(SupportedControllerType supportedControllerType)
        {
            // Groups the MRTK controller categories into controller, hand or other. Every type not
            // listed becomes Other.
            switch (supportedControllerType)
            {
                case SupportedControllerType.GenericOpenVR:
                case SupportedControllerType.ViveWand:
                case SupportedControllerType.ViveKnuckles:
                case SupportedControllerType.OculusTouch:
                case SupportedControllerType.OculusRemote:
                case SupportedControllerType.WindowsMixedReality:
                case SupportedControllerType.GenericUnity:
                case SupportedControllerType.Xbox:
                    return InputSourceType.Controller;
                case SupportedControllerType.ArticulatedHand:
                case SupportedControllerType.GGVHand:
                    return InputSourceType.Hand;
                default:
                    return InputSourceType.Other;
            }
        }
        

        protected override SupportedControllerType GetCurrentControllerType(InputDevice inputDevice)
        {
            // Checked first, so a hand-tracked device with a side becomes ArticulatedHand even if
            // it also carries the Controller flag.
            if (inputDevice.characteristics.HasFlag(InputDeviceCharacteristics.HandTracking) &&
                (inputDevice.characteristics.HasFlag(InputDeviceCharacteristics.Left) ||
                 inputDevice.characteristics.HasFlag(InputDeviceCharacteristics.Right)))
            {
                return SupportedControllerType.ArticulatedHand;
            }
            
            if (inputDevice.characteristics.HasFlag(InputDeviceCharacteristics.Controller) &&
                inputDevice.characteristics.HasFlag(InputDeviceCharacteristics.TrackedDevice))
            {
                // Tracked controllers from these manufacturers are treated as Oculus Touch, and
                // Microsoft ones as Windows Mixed Reality. Anything else is left to the base
                // class.
                if (inputDevice.manufacturer == "Meta" || inputDevice.manufacturer == "Magic Leap")
                {
                    return SupportedControllerType.OculusTouch;
                }

                if (inputDevice.manufacturer == "Microsoft")
                {
                    return SupportedControllerType.WindowsMixedReality;
                }
            }            

            return base.GetCurrentControllerType(inputDevice);
        }

        /// <inheritdoc />
        protected override GenericXRSDKController GetOrAddController(InputDevice inputDevice)
        {
            using (GetOrAddControllerPerfMarker.Auto())
            {
                // Each device gets at most one controller, and a repeat call returns the cached
                // one.
                if (ActiveControllers.ContainsKey(inputDevice))
                {
                    return ActiveControllers[inputDevice];
                }

                // Handedness comes from the Left or Right characteristic. A device with neither,
                // such as a headset-only tracker, gets None.
                Handedness controllerHandedness;
                if (inputDevice.characteristics.IsMaskSet(InputDeviceCharacteristics.Left))
                {
                    controllerHandedness = Handedness.Left;
                }
                else if (inputDevice.characteristics.IsMaskSet(InputDeviceCharacteristics.Right))
                {
                    controllerHandedness = Handedness.Right;
                }
                else
                {
                    controllerHandedness = Handedness.None;
                }

                var supportedControllerType = GetCurrentControllerType(inputDevice);
                var controllerType = GetControllerType(inputDevice);

                if (controllerType == null)
                {
                    return null;
                }

                var inputSourceType = GetInputSourceType(supportedControllerType);
                // Pointers are always requested for the GenericOpenVR category, whatever type was
                // detected for the device.
                var pointers = RequestPointers(SupportedControllerType.GenericOpenVR, controllerHandedness);

                // The source name joins type and hand, for example "ArticulatedHand Controller
                // Left". If Service is null, the input source is null.
                var inputSource = Service?.RequestNewGenericInputSource($"{supportedControllerType} Controller {controllerHandedness}", pointers, inputSourceType);

                // The chosen class must have a public constructor taking these four arguments, or
                // Activator.CreateInstance throws MissingMethodException.
                GenericXRSDKController controller = Activator.CreateInstance(controllerType, TrackingState.NotApplicable, controllerHandedness, inputSource, null) as GenericXRSDKController;

                if (controller == null || !controller.Enabled)
                {
                    // Controller failed to be setup correctly.
                    Debug.LogError($"Failed to create {controllerType.Name} controller");
                    return null;
                }

                // Links each pointer back to its owning controller. The null-conditional bound
                // ends the loop at once when there is no source or no pointers.
                for (int i = 0; i < controller.InputSource?.Pointers?.Length; i++)
                {
                    controller.InputSource.Pointers[i].Controller = controller;
                }

                // Cached before the source-detected event is raised, so later calls for this
                // device return this instance.
                ActiveControllers.Add(inputDevice, controller);

                Service?.RaiseSourceDetected(controller.InputSource, controller);

                return controller;
            }
        }
    }
}

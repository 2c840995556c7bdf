using CalriNia.VeldeLin.Definitions.PlatformProvider;
using System;

namespace CalriNia.VeldeLin.Core.Platform
{
    [Serializable]
    public class XRDevice : IEquatable<XRDevice>
    {
        /// <summary>
        /// The custom name of the device.
        /// </summary>
        readonly string XRDeviceName;
        /// <summary>
        /// The model of the device.
        /// </summary>
        public readonly DeviceModel XRDeviceModel;
        /// <summary>
        /// The current ISAR mode of the device.
        /// </summary>
        public readonly IsarMode IsarMode;

        public XRDevice(CalriNiaPlatformInitializationSetup setup)
        {
            XRDeviceName = setup.DeviceName;
            XRDeviceModel = setup.DeviceModel;
        }

        public XRDevice(string deviceName, DeviceModel deviceModel)
        {
            XRDeviceName = deviceName;
            XRDeviceModel = deviceModel;
        }

        /// <summary>
        /// Names compare ordinally and case-sensitively, and two null names count as equal.
        /// IsarMode must match as well as name and model.
        /// </summary>
        public bool Equals(XRDevice otherXRDevice)
        {
            return (otherXRDevice != null &&
                string.Equals(XRDeviceName, otherXRDevice.XRDeviceName) &&
                XRDeviceModel == otherXRDevice.XRDeviceModel &&
                IsarMode == otherXRDevice.IsarMode);
        }

        /// <summary>
        /// Returns the display type of this device based on the device model.
        /// </summary>
        /// <param name="deviceModel">The model of the device.</param>
        /// <returns>DisplayType representing the device model.</returns>
        public static DisplayType GetDisplayTypeFromDeviceModel(DeviceModel deviceModel)
        {
            DisplayType currentDisplayType = DisplayType.NotDefined;

            // Each model maps to exactly one display kind. A DeviceModel value with no case here
            // falls through to NotDefined.
            switch (deviceModel)
            {
                case DeviceModel.HoloLens1:
                case DeviceModel.HoloLens_2:
                    currentDisplayType = DisplayType.HeadMounted3DTransparent;
                    break;
                case DeviceModel.WMRHeadset:
                case DeviceModel.OculusQuest:
                    currentDisplayType = DisplayType.HeadMounted3DOpaque;
                    break;
                case DeviceModel.AndroidHandheld:
                    currentDisplayType = DisplayType.Handheld;
                    break;
                // Desktop and the Unity Editor both count as Stationary, so editor runs take the
                // same display path as a PC.
                case DeviceModel.WindowsPC:
                case DeviceModel.UnityEditor:
                    currentDisplayType = DisplayType.Stationary;
                    break;
                default:
                    currentDisplayType = DisplayType.NotDefined;
                    break;
            }
            return currentDisplayType;
        }


    }
}

using CalriNia.VeldeLin.Core.Platform;
using CalriNia.Isar.Native;
using System;
using System.Text;
using UnityEngine.XR;

using XRDevice = CalriNia.VeldeLin.Core.Platform.XRDevice;

namespace CalriNia.Services.PlatformProvider
{
    /// <summary>
    /// Represents the XR Platform.
    /// </summary>
    [Serializable]
    public class CalriNiaXRPlatform : ICalriNiaXRPlatform
    {
        /// <summary>
        /// Serialized by Unity even though private, so the active device survives serialization and
        /// shows in the Inspector.
        /// </summary>
        [UnityEngine.SerializeField]
        private XRDevice _activeXRDevice;
        public XRDevice ActiveXRDevice => _activeXRDevice;

        /// <summary>
        /// The stream connection information of the current application
        /// </summary>
        public StreamConnectionInfo StreamConnectionInfo { get; set; }

        /// <summary>
        /// Gets the IsarDeviceType of the connected remote XR device.
        /// </summary>
        public IsarDeviceType RemoteDeviceType => StreamConnectionInfo.ConnectionInfo.remoteDeviceType;

        /// <summary>
        /// Gets the <see cref="VeldeLin.Definitions.PlatformProvider.DeviceModel"/> of the connected remote XR device.
        /// </summary>
        public VeldeLin.Definitions.PlatformProvider.DeviceModel RemoteDevice => StreamConnectionInfo.RemoteDevice;

        public CalriNiaXRPlatform(XRDevice xRDevice)
        {
            _activeXRDevice = xRDevice;
        }

        /// <summary>
        /// Only the active device is compared. StreamConnectionInfo plays no part in equality.
        /// </summary>
        public bool Equals(ICalriNiaXRPlatform mixedRealityPlatform)
        {
            return ActiveXRDevice.Equals(mixedRealityPlatform.ActiveXRDevice);
        }

        /// <summary>
        /// Two lines: the device model, then the XR device name loaded by XRSettings. The second
        /// line comes from the running XR settings, not from ActiveXRDevice.
        /// </summary>
        public override string ToString()
        {
            StringBuilder stringBuilder = new StringBuilder();

            stringBuilder.AppendLine(ActiveXRDevice.XRDeviceModel.ToString());
            stringBuilder.AppendLine(XRSettings.loadedDeviceName);

            return stringBuilder.ToString();
        }
    }
}

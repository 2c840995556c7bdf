/*
 * Describes an XR platform: the local XRDevice, the remote device type and model, and a settable
 * StreamConnectionInfo that groups a remote name, a device model and connection details.
 */
using System;
using CalriNia.VeldeLin.Definitions.PlatformProvider;
using CalriNia.Isar.Native;
using UnityEngine;

namespace CalriNia.VeldeLin.Core.Platform
{
    public struct StreamConnectionInfo
    {
        public string RemoteName;
        public DeviceModel RemoteDevice;
        public IsarConnectionInfo ConnectionInfo;
    }

    public interface ICalriNiaXRPlatform : IEquatable<ICalriNiaXRPlatform>
    {
        XRDevice ActiveXRDevice { get; }
        /// <summary>
        /// StreamConnectionInfo is a struct, so the getter returns a copy; changing one field means
        /// assigning the whole value back through the setter.
        /// </summary>
        StreamConnectionInfo StreamConnectionInfo { get; set; }
        IsarDeviceType RemoteDeviceType { get; }
        DeviceModel RemoteDevice { get; }
    }
}

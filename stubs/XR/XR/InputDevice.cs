// Stand-in for Unity's UnityEngine.XR.InputDevice: an XR input device (name, manufacturer, characteristics); none exist here.
using System;

namespace UnityEngine.XR
{
    public struct InputDevice : IEquatable<InputDevice>
    {
        /// <summary>
        /// Unity's InputDevice has no such public constructor; its name, manufacturer and
        /// characteristics are properties read from the device.
        /// </summary>
        public InputDevice(ulong deviceId, string name, string manufacturer, InputDeviceCharacteristics characteristics)
        {
            this.deviceId = deviceId;
            this.name = name;
            this.manufacturer = manufacturer;
            this.characteristics = characteristics;
        }

        private readonly ulong deviceId;

        public readonly string name;

        public readonly string manufacturer;

        public readonly InputDeviceCharacteristics characteristics;

        public bool isValid => deviceId != 0;

        public bool Equals(InputDevice other) => deviceId == other.deviceId;

        public override bool Equals(object obj) => obj is InputDevice other && Equals(other);

        public override int GetHashCode() => deviceId.GetHashCode();

        public static bool operator ==(InputDevice a, InputDevice b) => a.Equals(b);

        public static bool operator !=(InputDevice a, InputDevice b) => !a.Equals(b);
    }
}

// Stand-in for Unity's UnityEngine.InputSystem.InputSystem (Input System): the devices known to the input system.
using System;
using System.Collections.Generic;

namespace UnityEngine.InputSystem
{
    public static class InputSystem
    {
        private static readonly List<InputDevice> s_Devices = new List<InputDevice>();
        private static int s_NextDeviceId = 1;

        public static IReadOnlyList<InputDevice> devices => s_Devices;

        public static event Action<InputDevice, InputDeviceChange> onDeviceChange;

        public static TDevice AddDevice<TDevice>(string name = null) where TDevice : InputDevice, new()
        {
            var device = new TDevice();
            if (name != null)
                device.name = name;
            AddDevice(device);
            return device;
        }

        public static void AddDevice(InputDevice device)
        {
            // A null device is ignored here, while Unity throws ArgumentNullException;
            // RemoveDevice below does the same.
            if (device == null || s_Devices.Contains(device))
                return;
            device.deviceId = s_NextDeviceId++;
            device.added = true;
            s_Devices.Add(device);
            device.MakeCurrent();
            onDeviceChange?.Invoke(device, InputDeviceChange.Added);
        }

        public static void RemoveDevice(InputDevice device)
        {
            if (device == null || !s_Devices.Remove(device))
                return;
            device.added = false;
            device.OnRemoved();
            onDeviceChange?.Invoke(device, InputDeviceChange.Removed);
        }

        /// <summary>
        /// Matches only the exact device name here; Unity also ignores case and accepts a layout
        /// name.
        /// </summary>
        public static InputDevice GetDevice(string nameOrLayout) => s_Devices.Find(d => d.name == nameOrLayout);

        public static TDevice GetDevice<TDevice>() where TDevice : InputDevice
        {
            foreach (InputDevice d in s_Devices)
            {
                if (d is TDevice t)
                    return t;
            }
            return null;
        }
    }
}

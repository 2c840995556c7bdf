// Stand-in for Unity's UnityEngine.InputSystem.InputDeviceChange (Input System): what happened to a device.
namespace UnityEngine.InputSystem
{
    public enum InputDeviceChange
    {
        Added = 0,
        Removed = 1,
        Disconnected = 2,
        Reconnected = 3,
        Enabled = 4,
        Disabled = 5
    }
}

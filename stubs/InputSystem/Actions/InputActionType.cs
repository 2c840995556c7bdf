// Stand-in for Unity's UnityEngine.InputSystem.InputActionType (Input System): how an action reacts to its controls.
namespace UnityEngine.InputSystem
{
    public enum InputActionType
    {
        Value = 0,
        Button = 1,
        PassThrough = 2
    }
}

// Stand-in for Unity's UnityEngine.InputSystem.IInputInteraction (Input System): an interaction pattern (hold, tap, ...) of an action.
namespace UnityEngine.InputSystem
{
    public interface IInputInteraction
    {
        void Reset();
    }
}

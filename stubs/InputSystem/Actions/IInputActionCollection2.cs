// Stand-in for Unity's UnityEngine.InputSystem.IInputActionCollection2 (Input System): a set of actions with binding lookup.
using System.Collections.Generic;

namespace UnityEngine.InputSystem
{
    public interface IInputActionCollection2 : IInputActionCollection
    {
        IEnumerable<InputBinding> bindings { get; }
        InputAction FindAction(string actionNameOrId, bool throwIfNotFound = false);
        int FindBinding(InputBinding mask, out InputAction action);
    }
}

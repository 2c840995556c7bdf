using UnityEngine.Events;

namespace _Absorber.App.Visual.Abstractions
{
    /// <summary>
    /// The handle (header bar) of a menu: raises ToggleOn/ToggleOff when it is pinned or unpinned,
    /// and can be forced into the pinned state.
    /// </summary>
    public interface IGenericHandle
    {
        UnityEvent ToggleOn { get; }
        UnityEvent ToggleOff { get; }
        void ForcePinHeader();
    }
}

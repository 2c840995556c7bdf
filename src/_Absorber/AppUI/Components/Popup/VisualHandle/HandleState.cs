/*
 * Lifecycle state of a visual handle: initializing, opened or closed.
 */
namespace _Absorber.AppUI.Components.Popup.VisualHandle
{
    public enum HandleState
    {
        Initializing,
        Opened,
        Closed
    }
}

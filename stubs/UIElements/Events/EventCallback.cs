// Stand-in for Unity's UnityEngine.UIElements.EventCallback delegates (UI Toolkit): event handler signatures.
namespace UnityEngine.UIElements
{
    public delegate void EventCallback<in TEventType>(TEventType evt);

    public delegate void EventCallback<in TEventType, in TCallbackArgs>(TEventType evt, TCallbackArgs userArgs);
}

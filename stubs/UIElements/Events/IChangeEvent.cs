// Stand-in for Unity's UnityEngine.UIElements.IChangeEvent (UI Toolkit): marker of change events.
namespace UnityEngine.UIElements
{
    public interface IChangeEvent
    {
    }
}

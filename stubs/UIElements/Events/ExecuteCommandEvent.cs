// Stand-in for Unity's UnityEngine.UIElements.ExecuteCommandEvent (UI Toolkit): asks elements to run a named command.
namespace UnityEngine.UIElements
{
    public class ExecuteCommandEvent : CommandEventBase<ExecuteCommandEvent>
    {
    }
}

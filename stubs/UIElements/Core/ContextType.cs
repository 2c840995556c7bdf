// Stand-in for Unity's UnityEngine.UIElements.ContextType (UI Toolkit): whether a panel belongs to the player or the editor.
namespace UnityEngine.UIElements
{
    public enum ContextType
    {
        Player = 0,
        Editor = 1
    }
}

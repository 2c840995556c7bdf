// Stand-in for Unity's UnityEngine.UIElements.AlternatingRowBackground (UI Toolkit): which rows of a collection view get the alternate background.
namespace UnityEngine.UIElements
{
    public enum AlternatingRowBackground
    {
        None = 0,
        ContentOnly = 1,
        All = 2
    }
}

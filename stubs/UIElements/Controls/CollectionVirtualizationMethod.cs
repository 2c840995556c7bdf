// Stand-in for Unity's UnityEngine.UIElements.CollectionVirtualizationMethod (UI Toolkit): how a collection view sizes its rows.
namespace UnityEngine.UIElements
{
    public enum CollectionVirtualizationMethod
    {
        FixedHeight = 0,
        DynamicHeight = 1
    }
}

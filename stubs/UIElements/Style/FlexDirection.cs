// Stand-in for Unity's UnityEngine.UIElements.FlexDirection (UI Toolkit): main axis of a flex container.
namespace UnityEngine.UIElements
{
    public enum FlexDirection
    {
        Column = 0,
        ColumnReverse = 1,
        Row = 2,
        RowReverse = 3
    }
}

using UnityEngine;

namespace CalriNia.ARES.GlobalGUI.ScrollableLists
{
    /// <summary>
    /// A part of a list row that scrolls sideways with the list's horizontal scrollbar.
    /// </summary>
    public interface IScrollableListHorizontalItem
    {
        void SetHorizontalScrollValue(Vector2 currentScale, float value = 0.0f);
    }
}

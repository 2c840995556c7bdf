using UnityEngine;

namespace CalriNia.ARES.GlobalGUI.ScrollableLists
{
    /// <summary>
    /// A part of a scrollbar that follows the scrollbar's scale.
    /// </summary>
    public interface IScrollbarScalableObject
    {
        bool enabled { get; }

        void ScaleObject(Vector2 scale, ScrollableListOrientation orientation);
    }
}

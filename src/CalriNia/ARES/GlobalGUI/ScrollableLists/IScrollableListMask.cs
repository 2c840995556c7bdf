using UnityEngine;

namespace CalriNia.ARES.GlobalGUI.ScrollableLists
{
    /// <summary>
    /// Clips the rows of a scrollable list to the list's visible area.
    /// </summary>
    public interface IScrollableListMask
    {
        void Rescale(Vector2 currentScale);

        void Add(GameObject obj);

        void Remove(GameObject obj);

        void EnableMasking();

        void DisableMasking();
    }
}

using UnityEngine;

namespace CalriNia.ARES.GlobalGUI.ScrollableLists
{
    /// <summary>
    /// One pooled row of a scrollable list. The list assigns Value and the actions container, then
    /// asks the row to update, rescale and show itself; empty rows are skipped.
    /// </summary>
    public interface IListItem
    {
        GameObject gameObject { get; }

        object Value { get; set; }

        CalriNiaScrollableListActionsContainer ListItemActionContainer { get; set; }

        Vector2 Scale { get; }

        bool IsEmpty { get; set; }

        bool IsEnabled { get; set; }

        bool IsDestroyed { get; }

        void UpdateItem();

        void RefreshScale();

        void ShowItem(bool value);
    }
}

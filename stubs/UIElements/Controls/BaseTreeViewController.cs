// Stand-in for Unity's UnityEngine.UIElements.BaseTreeViewController (UI Toolkit): the items of a tree view: ids, parents, children, expanded state and the visible rows.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine.UIElements
{
    public abstract class BaseTreeViewController
    {
        internal abstract IList visibleIds { get; }
        internal abstract void SetRootItems<T>(IList<TreeViewItemData<T>> items);
        internal abstract void AddItem<T>(TreeViewItemData<T> item, int parentId, int childIndex);
        public abstract bool TryRemoveItem(int id, bool rebuildTree = true);
        public abstract IEnumerable<int> GetRootItemIds();
        public abstract int GetTreeItemsCount();
        public abstract int GetIndexForId(int id);
        public abstract int GetIdForIndex(int index);
        public abstract int GetParentId(int id);
        public abstract IEnumerable<int> GetChildrenIds(int id);
        public abstract bool HasChildren(int id);
        public abstract bool IsExpanded(int id);
        public abstract void ExpandItem(int id, bool expandAllChildren, bool refresh = true);
        public abstract void CollapseItem(int id, bool collapseAllChildren, bool refresh = true);
        public abstract void ExpandAll();
        public abstract void CollapseAll();
        public abstract object GetItemForIndex(int index);
        internal abstract T GetDataForIndex<T>(int index);
        internal abstract T GetDataForId<T>(int id);
        public int GetIndentationDepth(int id)
        {
            int depth = 0;
            for (int p = GetParentId(id); p != -1; p = GetParentId(p))
                depth++;
            return depth;
        }
    }
}

// Stand-in for Unity's UnityEngine.UIElements.DefaultTreeViewController (UI Toolkit): keeps a tree view's items by id and lists the rows of the expanded branches.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine.UIElements
{
    internal sealed class DefaultTreeViewController : BaseTreeViewController
    {
        private sealed class Entry
        {
            public int Id;
            public int ParentId = -1;
            public object Data;
            public List<int> Children = new List<int>();
        }

        private readonly BaseTreeView m_View;
        private readonly Dictionary<int, Entry> m_Entries = new Dictionary<int, Entry>();
        private readonly List<int> m_Roots = new List<int>();
        private readonly HashSet<int> m_Expanded = new HashSet<int>();
        private readonly List<int> m_Visible = new List<int>();

        internal DefaultTreeViewController(BaseTreeView view)
        {
            m_View = view;
        }

        internal override IList visibleIds
        {
            get
            {
                RebuildVisible();
                return m_Visible;
            }
        }

        private void RebuildVisible()
        {
            m_Visible.Clear();
            foreach (int id in m_Roots)
                AddVisible(id);
        }

        private void AddVisible(int id)
        {
            m_Visible.Add(id);
            if (!m_Expanded.Contains(id) || !m_Entries.TryGetValue(id, out Entry e))
                return;
            foreach (int child in e.Children)
                AddVisible(child);
        }

        internal override void SetRootItems<T>(IList<TreeViewItemData<T>> items)
        {
            m_Entries.Clear();
            m_Roots.Clear();
            if (items == null)
                return;
            foreach (TreeViewItemData<T> item in items)
            {
                Register(item, -1);
                m_Roots.Add(item.id);
            }
        }

        private void Register<T>(TreeViewItemData<T> item, int parentId)
        {
            var entry = new Entry { Id = item.id, ParentId = parentId, Data = item.data };
            m_Entries[item.id] = entry;
            if (m_View.autoExpand)
                m_Expanded.Add(item.id);
            foreach (TreeViewItemData<T> child in item.children)
            {
                Register(child, item.id);
                entry.Children.Add(child.id);
            }
        }

        internal override void AddItem<T>(TreeViewItemData<T> item, int parentId, int childIndex)
        {
            Register(item, parentId);
            List<int> siblings = parentId == -1 ? m_Roots : m_Entries.TryGetValue(parentId, out Entry p) ? p.Children : null;
            if (siblings == null)
                throw new ArgumentOutOfRangeException(nameof(parentId), "No item with id " + parentId);
            siblings.Remove(item.id);
            if (childIndex < 0 || childIndex > siblings.Count)
                siblings.Add(item.id);
            else
                siblings.Insert(childIndex, item.id);
        }

        /// <summary>
        /// rebuildTree is ignored in this stub, unlike Unity, where passing true rebuilds the tree
        /// after the removal; BaseTreeView.TryRemoveItem refreshes the view itself instead.
        /// </summary>
        public override bool TryRemoveItem(int id, bool rebuildTree = true)
        {
            if (!m_Entries.TryGetValue(id, out Entry e))
                return false;
            if (e.ParentId == -1)
                m_Roots.Remove(id);
            else if (m_Entries.TryGetValue(e.ParentId, out Entry parent))
                parent.Children.Remove(id);
            Unregister(id);
            return true;
        }

        private void Unregister(int id)
        {
            if (!m_Entries.TryGetValue(id, out Entry e))
                return;
            foreach (int child in e.Children.ToArray())
                Unregister(child);
            m_Entries.Remove(id);
            m_Expanded.Remove(id);
        }

        public override IEnumerable<int> GetRootItemIds() => m_Roots.ToArray();

        public override int GetTreeItemsCount() => m_Entries.Count;

        public override int GetIndexForId(int id)
        {
            RebuildVisible();
            return m_Visible.IndexOf(id);
        }

        public override int GetIdForIndex(int index)
        {
            RebuildVisible();
            return index >= 0 && index < m_Visible.Count ? m_Visible[index] : -1;
        }

        public override int GetParentId(int id) => m_Entries.TryGetValue(id, out Entry e) ? e.ParentId : -1;

        public override IEnumerable<int> GetChildrenIds(int id) => m_Entries.TryGetValue(id, out Entry e) ? e.Children.ToArray() : Array.Empty<int>();

        public override bool HasChildren(int id) => m_Entries.TryGetValue(id, out Entry e) && e.Children.Count > 0;

        public override bool IsExpanded(int id) => m_Expanded.Contains(id);

        /// <summary>
        /// refresh is ignored here, so expanding never redraws the view, unlike Unity, where true
        /// refreshes the tree view; BaseTreeView.ExpandItem and the row toggle refresh it
        /// themselves.
        /// </summary>
        public override void ExpandItem(int id, bool expandAllChildren, bool refresh = true)
        {
            if (!m_Entries.ContainsKey(id))
                return;
            m_Expanded.Add(id);
            if (expandAllChildren)
            {
                foreach (int child in GetChildrenIds(id))
                    ExpandItem(child, true, false);
            }
        }

        /// <summary>
        /// As in ExpandItem, refresh is ignored in this stub and the view is not redrawn, unlike
        /// Unity.
        /// </summary>
        public override void CollapseItem(int id, bool collapseAllChildren, bool refresh = true)
        {
            m_Expanded.Remove(id);
            if (collapseAllChildren)
            {
                foreach (int child in GetChildrenIds(id))
                    CollapseItem(child, true, false);
            }
        }

        public override void ExpandAll()
        {
            foreach (int id in m_Entries.Keys)
                m_Expanded.Add(id);
        }

        public override void CollapseAll() => m_Expanded.Clear();

        public override object GetItemForIndex(int index)
        {
            int id = GetIdForIndex(index);
            return m_Entries.TryGetValue(id, out Entry e) ? e.Data : null;
        }

        internal override T GetDataForIndex<T>(int index) => GetDataForId<T>(GetIdForIndex(index));

        internal override T GetDataForId<T>(int id) => m_Entries.TryGetValue(id, out Entry e) && e.Data is T t ? t : default;
    }
}

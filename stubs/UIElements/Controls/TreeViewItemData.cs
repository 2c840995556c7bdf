// Stand-in for Unity's UnityEngine.UIElements.TreeViewItemData (UI Toolkit): an item of a tree view: id, data and children.
using System.Collections.Generic;

namespace UnityEngine.UIElements
{
    public readonly struct TreeViewItemData<T>
    {
        private readonly T m_Data;
        private readonly List<TreeViewItemData<T>> m_Children;

        public TreeViewItemData(int id, T data, List<TreeViewItemData<T>> children = null)
        {
            this.id = id;
            m_Data = data;
            m_Children = children ?? new List<TreeViewItemData<T>>();
        }

        public int id { get; }

        public T data => m_Data;

        public IEnumerable<TreeViewItemData<T>> children => m_Children ?? new List<TreeViewItemData<T>>();

        public bool hasChildren => m_Children != null && m_Children.Count > 0;

        internal List<TreeViewItemData<T>> childrenList => m_Children;

        internal void AddChild(TreeViewItemData<T> child) => m_Children?.Add(child);

        internal void InsertChild(TreeViewItemData<T> child, int index)
        {
            if (m_Children == null)
                return;
            if (index < 0 || index > m_Children.Count)
                m_Children.Add(child);
            else
                m_Children.Insert(index, child);
        }

        internal bool RemoveChild(int childId)
        {
            if (m_Children == null)
                return false;
            int i = m_Children.FindIndex(c => c.id == childId);
            if (i < 0)
                return false;
            m_Children.RemoveAt(i);
            return true;
        }
    }
}

// Stand-in for Unity's UnityEngine.UIElements.BaseTreeView (UI Toolkit): a tree of items shown as rows; expanded items show their children below them.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine.UIElements
{
    public abstract class BaseTreeView : BaseVerticalCollectionView
    {
        public new static readonly string ussClassName = "unity-tree-view";
        public new static readonly string itemUssClassName = ussClassName + "__item";
        public static readonly string itemToggleUssClassName = ussClassName + "__item-toggle";
        public static readonly string itemIndentsContainerUssClassName = ussClassName + "__item-indents";
        public static readonly string itemIndentUssClassName = ussClassName + "__item-indent";
        public static readonly string itemContentContainerUssClassName = ussClassName + "__item-content";

        protected BaseTreeView()
        {
            AddToClassList(ussClassName);
            viewController = new DefaultTreeViewController(this);
        }

        public BaseTreeViewController viewController { get; protected set; }

        public bool autoExpand { get; set; } = true;

        internal override IList GetItemsSource() => viewController.visibleIds;

        internal override void SetItemsSource(IList source) { }

        internal override object GetItemAt(int index) => viewController.GetItemForIndex(index);

        internal override int IdForIndex(int index) => viewController.GetIdForIndex(index);

        internal override int IndexForId(int id) => viewController.GetIndexForId(id);

        public void SetRootItems<T>(IList<TreeViewItemData<T>> rootItems)
        {
            viewController.SetRootItems(rootItems);
            RefreshItems();
        }

        public IEnumerable<int> GetRootIds() => viewController.GetRootItemIds();

        public int GetTreeCount() => viewController.GetTreeItemsCount();

        public T GetItemDataForIndex<T>(int index) => viewController.GetDataForIndex<T>(index);

        public T GetItemDataForId<T>(int id) => viewController.GetDataForId<T>(id);

        public int GetIdForIndex(int index) => viewController.GetIdForIndex(index);

        public int GetParentIdForIndex(int index) => viewController.GetParentId(viewController.GetIdForIndex(index));

        public IEnumerable<int> GetChildrenIdsForIndex(int index) => viewController.GetChildrenIds(viewController.GetIdForIndex(index));

        public void AddItem<T>(TreeViewItemData<T> item, int parentId = -1, int childIndex = -1, bool rebuildTree = true)
        {
            viewController.AddItem(item, parentId, childIndex);
            if (autoExpand && parentId != -1)
                viewController.ExpandItem(parentId, false);
            if (rebuildTree)
                RefreshItems();
        }

        public bool TryRemoveItem(int id, bool rebuildTree = true)
        {
            bool removed = viewController.TryRemoveItem(id);
            if (removed && rebuildTree)
                RefreshItems();
            return removed;
        }

        public bool IsExpanded(int id) => viewController.IsExpanded(id);

        public void ExpandItem(int id, bool expandAllChildren = false, bool refresh = true)
        {
            viewController.ExpandItem(id, expandAllChildren);
            if (refresh)
                RefreshItems();
        }

        public void CollapseItem(int id, bool collapseAllChildren = false, bool refresh = true)
        {
            viewController.CollapseItem(id, collapseAllChildren);
            if (refresh)
                RefreshItems();
        }

        public void ExpandRootItems()
        {
            foreach (int id in viewController.GetRootItemIds())
                viewController.ExpandItem(id, false);
            RefreshItems();
        }

        public void ExpandAll()
        {
            viewController.ExpandAll();
            RefreshItems();
        }

        public void CollapseAll()
        {
            viewController.CollapseAll();
            RefreshItems();
        }

        /// <summary>
        /// Looks up the id's index directly and does not expand the item's ancestors first. Unity
        /// expands collapsed ancestors so that the item has a row to select.
        /// </summary>
        public void SetSelectionById(int id) => SetSelection(viewController.GetIndexForId(id));

        internal override void AddRowClasses(VisualElement row) => row.AddToClassList(itemUssClassName);

        /// <summary>Tree rows wrap the made item: indents, an expand toggle, and a content container holding the item.</summary>
        internal override VisualElement MakeRow(VisualElement content)
        {
            var row = new VisualElement { name = "unity-tree-view__item" };
            row.style.flexDirection = FlexDirection.Row;
            var indents = new VisualElement { name = "unity-tree-view__item-indents" };
            indents.AddToClassList(itemIndentsContainerUssClassName);
            row.hierarchy.Add(indents);
            var toggle = new Toggle { name = "unity-tree-view__item-toggle" };
            toggle.AddToClassList(itemToggleUssClassName);
            toggle.RegisterValueChangedCallback(evt =>
            {
                int index = viewController.GetIndexForId(m_RowIds.TryGetValue(row, out int id) ? id : -1);
                if (index < 0)
                    return;
                if (evt.newValue)
                    ExpandItem(m_RowIds[row]);
                else
                    CollapseItem(m_RowIds[row]);
            });
            row.hierarchy.Add(toggle);
            var container = new VisualElement { name = "unity-tree-view__item-content" };
            container.AddToClassList(itemContentContainerUssClassName);
            row.hierarchy.Add(container);
            container.Add(content);
            return row;
        }

        private readonly Dictionary<VisualElement, int> m_RowIds = new Dictionary<VisualElement, int>();

        internal override VisualElement ContentOf(VisualElement row) => row.hierarchy.childCount > 2 && row.hierarchy[2].childCount > 0 ? row.hierarchy[2][0] : null;

        internal override void BindRowContent(VisualElement content, int index)
        {
            VisualElement row = content.parent?.parent;
            if (row != null)
            {
                int id = viewController.GetIdForIndex(index);
                m_RowIds[row] = id;
                var toggle = row.hierarchy[1] as Toggle;
                if (toggle != null)
                {
                    toggle.SetValueWithoutNotify(viewController.IsExpanded(id));
                    toggle.visible = viewController.HasChildren(id);
                }
                VisualElement indents = row.hierarchy[0];
                int depth = viewController.GetIndentationDepth(id);
                while (indents.childCount < depth)
                {
                    var indent = new VisualElement();
                    indent.AddToClassList(itemIndentUssClassName);
                    indents.Add(indent);
                }
                while (indents.childCount > depth)
                    indents.RemoveAt(indents.childCount - 1);
            }
            base.BindRowContent(content, index);
        }
    }
}

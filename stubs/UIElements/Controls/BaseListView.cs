// Stand-in for Unity's UnityEngine.UIElements.BaseListView (UI Toolkit): a list view with an optional header and add/remove footer.
using System;
using System.Collections.Generic;

namespace UnityEngine.UIElements
{
    public abstract class BaseListView : BaseVerticalCollectionView
    {
        public new static readonly string ussClassName = "unity-list-view";
        public new static readonly string itemUssClassName = ussClassName + "__item";
        public static readonly string emptyLabelUssClassName = ussClassName + "__empty-label";
        public static readonly string footerUssClassName = ussClassName + "__footer";

        public event Action<IEnumerable<int>> itemsAdded;
        public event Action<IEnumerable<int>> itemsRemoved;

        protected BaseListView()
        {
            AddToClassList(ussClassName);
        }

        internal override void AddRowClasses(VisualElement row) => row.AddToClassList(itemUssClassName);

        public bool showBoundCollectionSize { get; set; } = true;

        /// <summary>
        /// These three are plain stored values here. Setting them builds no foldout header or
        /// add/remove footer, unlike Unity's BaseListView.
        /// </summary>
        public bool showFoldoutHeader { get; set; }

        public string headerTitle { get; set; }

        public bool showAddRemoveFooter { get; set; }

        internal void RaiseItemsAdded(IEnumerable<int> indices) => itemsAdded?.Invoke(indices);

        internal void RaiseItemsRemoved(IEnumerable<int> indices) => itemsRemoved?.Invoke(indices);
    }
}

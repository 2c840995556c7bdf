// Stand-in for Unity's UnityEngine.UIElements.BaseVerticalCollectionView (UI Toolkit): a vertical list of rows made by makeItem and filled by bindItem for each item; selection by index; no virtualization (every row is built).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.UIElements
{
    public abstract class BaseVerticalCollectionView : BindableElement
    {
        public static readonly string ussClassName = "unity-collection-view";
        public static readonly string borderUssClassName = ussClassName + "--with-border";
        public static readonly string itemUssClassName = ussClassName + "__item";
        public static readonly string dragHoverBarUssClassName = ussClassName + "__drag-hover-bar";
        public static readonly string itemDragHoverUssClassName = itemUssClassName + "--drag-hover";
        public static readonly string itemSelectedVariantUssClassName = itemUssClassName + "--selected";
        public static readonly string itemAlternativeBackgroundUssClassName = itemUssClassName + "--alternative-background";
        public static readonly string listScrollViewUssClassName = ussClassName + "__scroll-view";

        private readonly List<int> m_SelectedIndices = new List<int>();
        private readonly List<VisualElement> m_Rows = new List<VisualElement>();
        private IList m_ItemsSource;
        private Func<VisualElement> m_MakeItem;
        private Action<VisualElement, int> m_BindItem;
        private SelectionType m_SelectionType = SelectionType.Single;

        public event Action<IEnumerable<object>> itemsChosen;
        public event Action<IEnumerable<object>> selectionChanged;
        public event Action<IEnumerable<int>> selectedIndicesChanged;
        public event Action<int, int> itemIndexChanged;
        public event Action itemsSourceChanged;

        protected BaseVerticalCollectionView()
        {
            AddToClassList(ussClassName);
            scrollView = new ScrollView { viewDataKey = "list-view__scroll-view" };
            scrollView.AddToClassList(listScrollViewUssClassName);
            hierarchy.Add(scrollView);
            // No keyboard handling is registered in this stub, so arrow keys and Enter change
            // nothing, whereas Unity moves the selection with the arrow keys and raises
            // itemsChosen when Enter submits.
            focusable = true;
            delegatesFocus = true;
        }

        public ScrollView scrollView { get; }

        public override VisualElement contentContainer => null;

        public IList itemsSource
        {
            get => GetItemsSource();
            set
            {
                SetItemsSource(value);
                itemsSourceChanged?.Invoke();
                RefreshItems();
            }
        }

        internal virtual IList GetItemsSource() => m_ItemsSource;

        internal virtual void SetItemsSource(IList source) => m_ItemsSource = source;

        internal int itemCount => GetItemsSource()?.Count ?? 0;

        public Func<VisualElement> makeItem
        {
            get => m_MakeItem;
            set
            {
                m_MakeItem = value;
                Rebuild();
            }
        }

        public Action<VisualElement, int> bindItem
        {
            get => m_BindItem;
            set
            {
                m_BindItem = value;
                RefreshItems();
            }
        }

        public Action<VisualElement, int> unbindItem { get; set; }

        public Action<VisualElement> destroyItem { get; set; }

        /// <summary>
        /// fixedItemHeight is only stored here and never sets a row's height, unlike Unity, which
        /// sizes rows by it when virtualizationMethod is FixedHeight.
        /// </summary>
        public float fixedItemHeight { get; set; } = 22f;

        /// <summary>
        /// virtualizationMethod is only stored, and this stub builds a row for every item whatever
        /// its value, whereas Unity builds rows only for the part of the list in view.
        /// </summary>
        public CollectionVirtualizationMethod virtualizationMethod { get; set; }

        public bool showBorder
        {
            get => ClassListContains(borderUssClassName);
            set => EnableInClassList(borderUssClassName, value);
        }

        /// <summary>
        /// reorderable is only stored, so rows cannot be dragged to reorder in this stub as they
        /// can in Unity, and itemIndexChanged is raised only through RaiseItemIndexChanged.
        /// </summary>
        public bool reorderable { get; set; }

        /// <summary>
        /// horizontalScrollingEnabled is only stored and leaves the scroll view's horizontal
        /// scroller unchanged, unlike Unity, where it turns horizontal scrolling on.
        /// </summary>
        public bool horizontalScrollingEnabled { get; set; }

        public AlternatingRowBackground showAlternatingRowBackgrounds { get; set; }

        public SelectionType selectionType
        {
            get => m_SelectionType;
            set
            {
                m_SelectionType = value;
                if (value == SelectionType.None)
                    ClearSelection();
                else if (value == SelectionType.Single && m_SelectedIndices.Count > 1)
                    SetSelection(m_SelectedIndices[0]);
            }
        }

        public int selectedIndex
        {
            get => m_SelectedIndices.Count == 0 ? -1 : m_SelectedIndices[0];
            set => SetSelection(value);
        }

        public IEnumerable<int> selectedIndices => m_SelectedIndices.ToArray();

        public object selectedItem => selectedIndex >= 0 && selectedIndex < itemCount ? GetItemAt(selectedIndex) : null;

        public IEnumerable<object> selectedItems => m_SelectedIndices.Where(i => i >= 0 && i < itemCount).Select(GetItemAt).ToArray();

        public IEnumerable<int> selectedIds => m_SelectedIndices.Select(IdForIndex).ToArray();

        internal virtual object GetItemAt(int index) => GetItemsSource()?[index];

        internal virtual int IdForIndex(int index) => index;

        /// <summary>The row element showing the item at index, or null.</summary>
        public VisualElement GetRootElementForIndex(int index) => index >= 0 && index < m_Rows.Count ? m_Rows[index] : null;

        public VisualElement GetRootElementForId(int id) => GetRootElementForIndex(IndexForId(id));

        internal virtual int IndexForId(int id) => id;

        private readonly Dictionary<VisualElement, int> m_RowIndex = new Dictionary<VisualElement, int>();

        /// <summary>The element made by makeItem for a row (the row itself, or inside a wrapper for tree views).</summary>
        internal virtual VisualElement ContentOf(VisualElement row) => row;

        /// <summary>Makes the row element around the made item; list rows are the item itself.</summary>
        internal virtual VisualElement MakeRow(VisualElement content) => content;

        /// <summary>Drops every row and makes them again.</summary>
        public void Rebuild()
        {
            foreach (VisualElement row in m_Rows)
                ReleaseRow(row);
            m_Rows.Clear();
            m_RowIndex.Clear();
            scrollView.Clear();
            RefreshItems();
        }

        private void ReleaseRow(VisualElement row)
        {
            VisualElement content = ContentOf(row);
            if (content != null && m_RowIndex.TryGetValue(row, out int index))
            {
                unbindItem?.Invoke(content, index);
                destroyItem?.Invoke(content);
            }
            m_RowIndex.Remove(row);
            row.RemoveFromHierarchy();
        }

        /// <summary>Makes rows for new items, drops surplus rows, and binds every row again.</summary>
        public void RefreshItems()
        {
            // Without makeItem this stub shows no rows at all, whereas Unity falls back to making
            // a Label for each item.
            int count = m_MakeItem == null ? 0 : itemCount;
            while (m_Rows.Count > count)
            {
                VisualElement row = m_Rows[m_Rows.Count - 1];
                m_Rows.RemoveAt(m_Rows.Count - 1);
                ReleaseRow(row);
            }
            while (m_Rows.Count < count)
            {
                VisualElement content = m_MakeItem();
                VisualElement row = MakeRow(content);
                row.AddToClassList(itemUssClassName);
                AddRowClasses(row);
                VisualElement captured = row;
                row.RegisterCallback<PointerDownEvent>(e => OnRowPointerDown(captured, e));
                m_Rows.Add(row);
                scrollView.Add(row);
            }
            for (int i = 0; i < m_Rows.Count; i++)
                BindRow(i);
            m_SelectedIndices.RemoveAll(i => i >= count);
            UpdateSelectionClasses();
        }

        public void RefreshItem(int index)
        {
            if (index >= 0 && index < m_Rows.Count)
                BindRow(index);
        }

        private void BindRow(int index)
        {
            VisualElement row = m_Rows[index];
            VisualElement content = ContentOf(row);
            if (content == null)
                return;
            if (m_RowIndex.TryGetValue(row, out int old))
                unbindItem?.Invoke(content, old);
            m_RowIndex[row] = index;
            row.EnableInClassList(itemAlternativeBackgroundUssClassName, showAlternatingRowBackgrounds != AlternatingRowBackground.None && index % 2 == 1);
            BindRowContent(content, index);
        }

        internal virtual void AddRowClasses(VisualElement row) { }

        internal virtual void BindRowContent(VisualElement content, int index)
        {
            if (m_BindItem != null)
                m_BindItem(content, index);
            else if (content is Label label)
                label.text = GetItemAt(index)?.ToString() ?? "null";
        }

        private void OnRowPointerDown(VisualElement row, PointerDownEvent evt)
        {
            if (selectionType == SelectionType.None || evt.button != (int)MouseButton.LeftMouse || !m_RowIndex.TryGetValue(row, out int index))
                return;
            // Without modifier keys, a click in a multiple-selection view toggles the row.
            if (selectionType == SelectionType.Multiple)
            {
                // Unity instead selects only the clicked row on a plain click, toggling a row only
                // with Ctrl or Command held and adding a range with Shift.
                if (m_SelectedIndices.Contains(index))
                    RemoveFromSelection(index);
                else
                    AddToSelection(index);
            }
            else
            {
                SetSelection(index);
            }
            if (evt.clickCount == 2)
                itemsChosen?.Invoke(new[] { GetItemAt(index) });
        }

        public void SetSelection(int index)
        {
            if (index < 0)
                ClearSelection();
            else
                SetSelection(new[] { index });
        }

        public void SetSelection(IEnumerable<int> indices) => SetSelectionInternal(indices, true);

        public void SetSelectionWithoutNotify(IEnumerable<int> indices) => SetSelectionInternal(indices, false);

        public void SetSelectionById(int id) => SetSelection(IndexForId(id));

        public void SetSelectionById(IEnumerable<int> ids) => SetSelection(ids.Select(IndexForId));

        public void AddToSelection(int index)
        {
            if (selectionType == SelectionType.None || m_SelectedIndices.Contains(index))
                return;
            if (selectionType == SelectionType.Single)
                m_SelectedIndices.Clear();
            m_SelectedIndices.Add(index);
            UpdateSelectionClasses();
            NotifySelection();
        }

        public void RemoveFromSelection(int index)
        {
            if (m_SelectedIndices.Remove(index))
            {
                UpdateSelectionClasses();
                NotifySelection();
            }
        }

        public void ClearSelection()
        {
            if (m_SelectedIndices.Count == 0)
                return;
            m_SelectedIndices.Clear();
            UpdateSelectionClasses();
            NotifySelection();
        }

        private void SetSelectionInternal(IEnumerable<int> indices, bool notify)
        {
            List<int> wanted = (indices ?? Array.Empty<int>()).Where(i => i >= 0).Distinct().ToList();
            if (selectionType == SelectionType.None)
                wanted.Clear();
            else if (selectionType == SelectionType.Single && wanted.Count > 1)
                wanted = new List<int> { wanted[wanted.Count - 1] };
            if (wanted.SequenceEqual(m_SelectedIndices))
                return;
            m_SelectedIndices.Clear();
            m_SelectedIndices.AddRange(wanted);
            UpdateSelectionClasses();
            if (notify)
                NotifySelection();
        }

        private void NotifySelection()
        {
            selectedIndicesChanged?.Invoke(selectedIndices);
            selectionChanged?.Invoke(selectedItems);
        }

        private void UpdateSelectionClasses()
        {
            for (int i = 0; i < m_Rows.Count; i++)
                m_Rows[i].EnableInClassList(itemSelectedVariantUssClassName, m_SelectedIndices.Contains(i));
        }

        public void ScrollToItem(int index)
        {
            VisualElement row = GetRootElementForIndex(index < 0 ? m_Rows.Count - 1 : index);
            if (row != null)
                scrollView.ScrollTo(row);
        }

        public void ScrollToItemById(int id) => ScrollToItem(IndexForId(id));

        internal void RaiseItemIndexChanged(int src, int dst) => itemIndexChanged?.Invoke(src, dst);
    }
}

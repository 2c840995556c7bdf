// Stand-in for Peppermint Data Binding's Peppermint.DataBinding.ListDynamicBinding: binds a list property of the source to item views; each view's data context gets its item, and views follow adds, removes, moves and list replacement.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using Peppermint.DataBinding.Internal;
using UnityEngine;

namespace Peppermint.DataBinding
{
    public class ListDynamicBinding : IBinding
    {
        readonly string sourcePath;
        readonly IDynamicViewFactory viewFactory;
        readonly Dictionary<object, GameObject> views = new Dictionary<object, GameObject>(ReferenceEqualityComparer.Instance);
        readonly Accessor accessor;
        object source;
        INotifyPropertyChanged sourceNotifier;
        INotifyCollectionChanged collectionNotifier;
        CollectionView collectionView;

        public ListDynamicBinding(string sourcePath, IDynamicViewFactory viewFactory)
        {
            if (string.IsNullOrEmpty(sourcePath)) throw new ArgumentException("List binding needs a source path.", nameof(sourcePath));
            this.sourcePath = sourcePath;
            this.viewFactory = viewFactory ?? throw new ArgumentNullException(nameof(viewFactory));
            accessor = new Accessor(this);
        }

        public string SourcePath => sourcePath;
        public object Source => source;
        public bool IsBound => source != null;
        public IList ItemsSource { get; private set; }
        public ICollectionView CollectionView => collectionView;
        public IDynamicBindingAccessor DynamicBindingAccessor => accessor;
        public IReadOnlyDictionary<object, GameObject> ItemViews => views;

        /// <summary>Adds a filter/sort view over the items; its Refresh rebuilds the item views.</summary>
        public ICollectionView CreateCollectionView()
        {
            if (collectionView != null) return collectionView;
            collectionView = new CollectionView(ItemsSource);
            collectionView.ViewChanged += UpdateViews;
            return collectionView;
        }

        public void Bind(object newSource)
        {
            if (newSource == null) throw new ArgumentNullException(nameof(newSource));
            if (IsBound) Unbind();
            source = newSource;
            sourceNotifier = source as INotifyPropertyChanged;
            if (sourceNotifier != null) sourceNotifier.PropertyChanged += OnSourcePropertyChanged;
            UpdateTarget();
        }

        public void Unbind()
        {
            if (!IsBound) return;
            if (sourceNotifier != null) sourceNotifier.PropertyChanged -= OnSourcePropertyChanged;
            SetItemsSource(null);
            sourceNotifier = null;
            source = null;
        }

        /// <summary>Reads the list from the source again (after the property was replaced).</summary>
        public void UpdateTarget()
        {
            if (!IsBound) return;
            SetItemsSource(ReadList());
        }

        public void UpdateSource()
        {
            // The list flows from the source only.
        }

        IList ReadList()
        {
            object owner = source;
            var segments = sourcePath.Split('.');
            foreach (var segment in segments)
            {
                if (owner == null) return null;
                var member = MemberAccessor.FindMember(owner.GetType(), segment)
                             ?? throw new InvalidOperationException("List binding: source '" + owner.GetType().Name + "' has no member '" + segment + "'.");
                owner = MemberAccessor.GetMember(owner, member);
            }
            if (owner != null && !(owner is IList))
            {
                throw new InvalidOperationException("List binding: '" + sourcePath + "' is not a list (" + owner.GetType().Name + ").");
            }
            return (IList)owner;
        }

        void OnSourcePropertyChanged(object sender, string propertyName)
        {
            if (propertyName == null || propertyName == sourcePath.Split('.')[0]) UpdateTarget();
        }

        void SetItemsSource(IList list)
        {
            if (ReferenceEquals(list, ItemsSource) && list != null)
            {
                UpdateViews();
                return;
            }
            if (collectionNotifier != null) collectionNotifier.CollectionChanged -= OnCollectionChanged;
            ItemsSource = list;
            collectionNotifier = list as INotifyCollectionChanged;
            if (collectionNotifier != null) collectionNotifier.CollectionChanged += OnCollectionChanged;
            collectionView?.SetSource(list);
            UpdateViews();
        }

        void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            collectionView?.Rebuild();
            UpdateViews();
        }

        List<object> ViewItems()
        {
            if (ItemsSource == null) return new List<object>();
            if (collectionView != null) return collectionView.Items.ToList();
            return ItemsSource.Cast<object>().ToList();
        }

        /// <summary>Makes views for the items that need one, releases the others, then lets the factory lay them out.</summary>
        void UpdateViews()
        {
            var wanted = new List<object>();
            if (ItemsSource != null) viewFactory.GetDynamicItems(wanted);
            var keep = new HashSet<object>(wanted.Where(i => i != null), ReferenceEqualityComparer.Instance);

            foreach (var pair in views.ToList())
            {
                if (keep.Contains(pair.Key)) continue;
                views.Remove(pair.Key);
                ReleaseView(pair.Value);
            }
            foreach (var item in wanted)
            {
                if (item == null || views.ContainsKey(item)) continue;
                var view = viewFactory.CreateItemView(item);
                if (view == null) continue;
                views[item] = view;
                var context = view.GetComponent<IDataContext>();
                if (context != null) context.Source = item;
            }
            viewFactory.UpdateView();
        }

        void ReleaseView(GameObject view)
        {
            if (view == null) return;
            var context = view.GetComponent<IDataContext>();
            if (context != null) context.Source = null;
            viewFactory.ReleaseItemView(view);
        }

        sealed class Accessor : IDynamicBindingAccessor
        {
            readonly ListDynamicBinding owner;

            public Accessor(ListDynamicBinding owner)
            {
                this.owner = owner;
            }

            public IList ItemsSource => owner.ItemsSource;
            public ICollectionView CollectionView => owner.collectionView;
            public IList<object> ViewItems => owner.ViewItems();

            public GameObject GetViewObject(object item) => item != null && owner.views.TryGetValue(item, out var view) ? view : null;

            public void UpdateDynamicList() => owner.UpdateViews();
        }
    }
}

// Stand-in for Peppermint Data Binding's Peppermint.DataBinding.ObservableList<T>: a list that reports its changes to list bindings.
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;

namespace Peppermint.DataBinding
{
    public class ObservableList<T> : IList<T>, IList, IReadOnlyList<T>, INotifyCollectionChanged
    {
        readonly List<T> items;

        public ObservableList()
        {
            items = new List<T>();
        }

        public ObservableList(int capacity)
        {
            items = new List<T>(capacity);
        }

        public ObservableList(IEnumerable<T> collection)
        {
            items = new List<T>(collection);
        }

        public event NotifyCollectionChangedEventHandler CollectionChanged;

        public int Count => items.Count;

        public bool IsReadOnly => false;

        public T this[int index]
        {
            get => items[index];
            set
            {
                var old = items[index];
                items[index] = value;
                Raise(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Replace, value, old, index));
            }
        }

        public void Add(T item)
        {
            items.Add(item);
            Raise(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, item, items.Count - 1));
        }

        public void AddRange(IEnumerable<T> collection)
        {
            var added = new List<T>(collection);
            if (added.Count == 0) return;
            var start = items.Count;
            items.AddRange(added);
            Raise(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, (IList)added, start));
        }

        public void Insert(int index, T item)
        {
            items.Insert(index, item);
            Raise(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, item, index));
        }

        public bool Remove(T item)
        {
            var index = items.IndexOf(item);
            if (index < 0) return false;
            RemoveAt(index);
            return true;
        }

        public void RemoveAt(int index)
        {
            var item = items[index];
            items.RemoveAt(index);
            Raise(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, item, index));
        }

        public void Move(int oldIndex, int newIndex)
        {
            var item = items[oldIndex];
            items.RemoveAt(oldIndex);
            items.Insert(newIndex, item);
            Raise(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Move, item, newIndex, oldIndex));
        }

        public void Clear()
        {
            items.Clear();
            Raise(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        public void Sort(IComparer<T> comparer = null)
        {
            items.Sort(comparer);
            Raise(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        public void Sort(System.Comparison<T> comparison)
        {
            items.Sort(comparison);
            Raise(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        public bool Contains(T item) => items.Contains(item);

        public int IndexOf(T item) => items.IndexOf(item);

        public void CopyTo(T[] array, int arrayIndex) => items.CopyTo(array, arrayIndex);

        public T Find(System.Predicate<T> match) => items.Find(match);

        public List<T> FindAll(System.Predicate<T> match) => items.FindAll(match);

        public int FindIndex(System.Predicate<T> match) => items.FindIndex(match);

        public void ForEach(System.Action<T> action) => items.ForEach(action);

        public T[] ToArray() => items.ToArray();

        public List<T>.Enumerator GetEnumerator() => items.GetEnumerator();

        IEnumerator<T> IEnumerable<T>.GetEnumerator() => items.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => items.GetEnumerator();

        void Raise(NotifyCollectionChangedEventArgs args) => CollectionChanged?.Invoke(this, args);

        // Non-generic list view, used by list bindings.
        object IList.this[int index]
        {
            get => items[index];
            set => this[index] = (T)value;
        }

        bool IList.IsFixedSize => false;
        bool ICollection.IsSynchronized => false;
        object ICollection.SyncRoot => this;

        int IList.Add(object value)
        {
            Add((T)value);
            return items.Count - 1;
        }

        bool IList.Contains(object value) => value is T t && items.Contains(t);
        int IList.IndexOf(object value) => value is T t ? items.IndexOf(t) : -1;
        void IList.Insert(int index, object value) => Insert(index, (T)value);

        void IList.Remove(object value)
        {
            if (value is T t) Remove(t);
        }

        void ICollection.CopyTo(System.Array array, int index) => ((ICollection)items).CopyTo(array, index);
    }
}

// Stand-in for Peppermint Data Binding's collection view: filters and sorts the items of a list; Refresh tells the list binding to rebuild its views.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Peppermint.DataBinding
{
    public class CollectionView : ICollectionView
    {
        IList source;
        Func<object, bool> filter;
        Comparison<object> sortComparison;
        List<object> items = new List<object>();

        public CollectionView(IList source)
        {
            this.source = source;
            Rebuild();
        }

        public event Action ViewChanged;

        public Func<object, bool> Filter
        {
            get => filter;
            set
            {
                filter = value;
                Refresh();
            }
        }

        public Comparison<object> SortComparison
        {
            get => sortComparison;
            set
            {
                sortComparison = value;
                Refresh();
            }
        }

        public IList<object> Items => items;

        internal void SetSource(IList newSource)
        {
            source = newSource;
            Rebuild();
        }

        public void Refresh()
        {
            Rebuild();
            ViewChanged?.Invoke();
        }

        internal void Rebuild()
        {
            var all = source == null ? new List<object>() : source.Cast<object>().ToList();
            if (filter != null) all = all.Where(filter).ToList();
            if (sortComparison != null) all.Sort(sortComparison);
            items = all;
        }
    }
}

// Stand-in for Peppermint Data Binding's Peppermint.DataBinding.ICollectionView: a filtered, sorted view over a list binding's items.
using System;
using System.Collections.Generic;

namespace Peppermint.DataBinding
{
    public interface ICollectionView
    {
        Func<object, bool> Filter { get; set; }
        Comparison<object> SortComparison { get; set; }
        IList<object> Items { get; }
        event Action ViewChanged;
        void Refresh();
    }
}

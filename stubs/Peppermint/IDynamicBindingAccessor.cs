// Stand-in for Peppermint Data Binding's Peppermint.DataBinding.IDynamicBindingAccessor: what a dynamic controller sees of its list binding.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Peppermint.DataBinding
{
    public interface IDynamicBindingAccessor
    {
        IList ItemsSource { get; }
        ICollectionView CollectionView { get; }

        /// <summary>The items in view order (filtered and sorted by the collection view when there is one).</summary>
        IList<object> ViewItems { get; }

        GameObject GetViewObject(object item);

        /// <summary>Asks the binding to bring the item views in line with the controller's dynamic items.</summary>
        void UpdateDynamicList();
    }
}

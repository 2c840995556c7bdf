// Stand-in for Peppermint Data Binding's Peppermint.DataBinding.IDynamicViewFactory: makes and releases the item views of a list binding and says which items get views.
using System.Collections.Generic;
using UnityEngine;

namespace Peppermint.DataBinding
{
    public interface IDynamicViewFactory
    {
        GameObject CreateItemView(object item);
        void ReleaseItemView(GameObject view);
        void UpdateView();
        void GetDynamicItems(List<object> dynamicList);
    }
}

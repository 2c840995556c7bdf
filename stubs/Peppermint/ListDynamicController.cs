// Stand-in for Peppermint Data Binding's basic dynamic controller: every item (in view order) gets a view; views are ordered like the items.
using System.Collections.Generic;
using UnityEngine;

namespace Peppermint.DataBinding
{
    public class ListDynamicController : MonoBehaviour, IDynamicController
    {
        IDynamicBindingAccessor accessor;

        public void Init(IDynamicBindingAccessor bindingAccessor, GameObject viewTemplate)
        {
            accessor = bindingAccessor;
        }

        public void GetDynamicItems(List<object> dynamicList)
        {
            if (accessor == null) return;
            dynamicList.AddRange(accessor.ViewItems);
        }

        public void UpdateView()
        {
            if (accessor == null) return;
            var index = 0;
            foreach (var item in accessor.ViewItems)
            {
                var view = accessor.GetViewObject(item);
                if (view != null) view.transform.SetSiblingIndex(index++);
            }
        }
    }
}

// Stand-in for Peppermint Data Binding's Peppermint.DataBinding.IDynamicController: decides which list items get views and lays the views out.
using System.Collections.Generic;
using UnityEngine;

namespace Peppermint.DataBinding
{
    public interface IDynamicController
    {
        void Init(IDynamicBindingAccessor accessor, GameObject viewTemplate);
        void UpdateView();
        void GetDynamicItems(List<object> dynamicList);
    }
}

// Stand-in for Peppermint Data Binding's Peppermint.DataBinding.IViewPool: reuses item views of list bindings.
using UnityEngine;

namespace Peppermint.DataBinding
{
    public interface IViewPool
    {
        GameObject GetViewObject(GameObject viewTemplate);
        void ReleaseViewObject(GameObject view);
    }
}

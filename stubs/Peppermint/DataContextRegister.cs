// Stand-in for Peppermint Data Binding's data-context register component: the GUI art's link from a data context to the view model a
// script registered with the binding manager under a name (its source follows that source, added before or after).
using UnityEngine;

namespace Peppermint.DataBinding
{
    [RequireComponent(typeof(DataContext))]
    public class DataContextRegister : MonoBehaviour
    {
        public string sourceName;

        IDataContext dataContext;

        void Awake()
        {
            dataContext = GetComponent<IDataContext>();
            BindingManager.Instance.AddDataContext(dataContext, sourceName);
        }

        void OnDestroy()
        {
            BindingManager.Instance.RemoveDataContext(dataContext);
        }
    }
}

/*
 * Connects a SerializedViewModelBase asset to the IDataContext on the same GameObject in Awake. It
 * either goes through the global BindingManager under the asset's name or sets the context's
 * Source directly. OnDestroy undoes the manager registration.
 */
using UnityEngine;

namespace CalriNia.ARES.Runtime.GlobalGUI.DataBinding
{
    // Handles registration of the SerializedViewModel as data source for the BindingManager. 
    // This is required to let bindings act on the ViewModel. 
    // The ViewModel will become a singleton object.
    [HelpURL(
        "https://docs.example/wiki/data-binding")]
    [AddComponentMenu("DataBinding/DataContext/SerializedDataContextRegister")]
    public class SerializedDataContextRegister: MonoBehaviour {
        public SerializedViewModelBase      ViewModel;
        public bool                         RegisterSourceToBindingManager = true;

        private Peppermint.DataBinding.IDataContext _dataContext;

        private void Awake()
        {
            // The IDataContext must be on this same GameObject; if none is found, an error is
            // logged and nothing is bound.
            _dataContext = GetComponent<Peppermint.DataBinding.IDataContext>();
            if (_dataContext == null)
                Debug.LogError("No data context", this);
            else
            {
                if (RegisterSourceToBindingManager)
                {
                    // Both calls key on ViewModel.name, so ViewModel must be assigned before Awake
                    // runs.
                    Peppermint.DataBinding.BindingManager.Instance.AddSource(ViewModel, ViewModel.name);
                    Peppermint.DataBinding.BindingManager.Instance.AddDataContext(_dataContext, ViewModel.name);
                }
                else
                {
                    _dataContext.Source = ViewModel;
                }
            }
        }

        private void OnDestroy()
        {
            if (RegisterSourceToBindingManager)
            {
                // Only the manager path needs undoing, because a directly set Source leaves no
                // registration to remove.
                Peppermint.DataBinding.BindingManager.Instance.RemoveDataContext(_dataContext);
                Peppermint.DataBinding.BindingManager.Instance.RemoveSource(ViewModel);
            }
        }
    }

}

using Peppermint.DataBinding;
using UnityEngine;

namespace CalriNia.Player.Ares
{
    /// <summary>
    /// A data-bound panel's art that hands one of the panel's parts (e.g. a button's localized label) to the property of its data
    /// context's view model that the path names, as a binding to the source does (the stacking panel's pick buttons hand their labels
    /// to the selection view model, which shows the pick's cancel text on them).
    /// </summary>
    public class PartToSourceBinder : MonoBehaviour
    {
        public string Path;
        public Component Part;
        private IBinding _binding;
        private IDataContext _dataContext;

        private void Start()
        {
            _binding = new Binding(Path, this, nameof(Part), Binding.BindingMode.OneWayToSource);
            BindingUtility.AddBinding(_binding, transform, out _dataContext);
        }

        private void OnDestroy() => BindingUtility.RemoveBinding(_binding, _dataContext);
    }
}

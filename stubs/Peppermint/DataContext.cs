// Stand-in for Peppermint Data Binding's Peppermint.DataBinding.DataContext: the component binders look up; binds their bindings to its source (and rebinds when the source changes).
using System.Collections.Generic;
using UnityEngine;

namespace Peppermint.DataBinding
{
    public class DataContext : MonoBehaviour, IDataContext
    {
        readonly List<IBinding> bindings = new List<IBinding>();
        object source;

        public object Source
        {
            get => source;
            set
            {
                if (ReferenceEquals(source, value)) return;
                foreach (var binding in bindings.ToArray()) binding.Unbind();
                source = value;
                if (source == null) return;
                foreach (var binding in bindings.ToArray()) binding.Bind(source);
            }
        }

        public bool IsBound => source != null;

        public IReadOnlyList<IBinding> Bindings => bindings;

        public void AddBinding(IBinding binding)
        {
            if (binding == null || bindings.Contains(binding)) return;
            bindings.Add(binding);
            if (source != null) binding.Bind(source);
        }

        public void AddBinding(IEnumerable<IBinding> list)
        {
            foreach (var binding in list) AddBinding(binding);
        }

        public void RemoveBinding(IBinding binding)
        {
            if (binding == null || !bindings.Remove(binding)) return;
            if (binding.IsBound) binding.Unbind();
        }

        public void RemoveBinding(IEnumerable<IBinding> list)
        {
            foreach (var binding in new List<IBinding>(list)) RemoveBinding(binding);
        }

        protected virtual void OnDestroy()
        {
            foreach (var binding in bindings.ToArray()) binding.Unbind();
            bindings.Clear();
            source = null;
        }
    }
}

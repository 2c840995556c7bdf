// Stand-in for Peppermint Data Binding's Peppermint.DataBinding.BindingUtility (scene part): a binder's bindings go to the nearest IDataContext above it.
using System.Collections.Generic;
using UnityEngine;

namespace Peppermint.DataBinding
{
    public static partial class BindingUtility
    {
        public static IDataContext FindDataContext(Transform transform)
        {
            if (transform == null) return null;
            return transform.GetComponentInParent<IDataContext>(true);
        }

        /// <summary>Adds the binding to the nearest data context of the transform (itself or a parent); null when there is none.</summary>
        public static void AddBinding(IBinding binding, Transform transform, out IDataContext dataContext)
        {
            dataContext = FindDataContext(transform);
            if (dataContext == null)
            {
                Debug.LogError("No data context found for binding on '" + (transform != null ? transform.name : "null") + "'.", transform);
                return;
            }
            dataContext.AddBinding(binding);
        }

        public static void AddBinding(IEnumerable<IBinding> bindings, Transform transform, out IDataContext dataContext)
        {
            dataContext = FindDataContext(transform);
            if (dataContext == null)
            {
                Debug.LogError("No data context found for bindings on '" + (transform != null ? transform.name : "null") + "'.", transform);
                return;
            }
            dataContext.AddBinding(bindings);
        }

        /// <summary>Same as the out form; the data context found is written to the caller's variable.</summary>
        public static void AddBinding<TBinding>(TBinding binding, Transform transform, ref IDataContext dataContext) where TBinding : IBinding
        {
            AddBinding((IBinding)binding, transform, out var found);
            dataContext = found;
        }

        public static void AddBinding(List<IBinding> bindings, Transform transform, ref IDataContext dataContext)
        {
            AddBinding((IEnumerable<IBinding>)bindings, transform, out var found);
            dataContext = found;
        }

        public static void RemoveBinding(IBinding binding, IDataContext dataContext)
        {
            if (binding == null) return;
            if (dataContext != null) dataContext.RemoveBinding(binding);
            else if (binding.IsBound) binding.Unbind();
        }

        public static void RemoveBinding(IEnumerable<IBinding> bindings, IDataContext dataContext)
        {
            if (bindings == null) return;
            foreach (var binding in new List<IBinding>(bindings)) RemoveBinding(binding, dataContext);
        }
    }
}

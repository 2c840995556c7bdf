// Stand-in for Peppermint Data Binding's Peppermint.DataBinding.IDataContext: holds a source and binds its bindings to it.
using System.Collections.Generic;

namespace Peppermint.DataBinding
{
    public interface IDataContext
    {
        object Source { get; set; }
        bool IsBound { get; }
        void AddBinding(IBinding binding);
        void AddBinding(IEnumerable<IBinding> bindings);
        void RemoveBinding(IBinding binding);
        void RemoveBinding(IEnumerable<IBinding> bindings);
    }
}

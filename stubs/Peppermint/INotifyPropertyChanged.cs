// Stand-in for Peppermint Data Binding's Peppermint.DataBinding.INotifyPropertyChanged: a source that tells bindings which property changed (null: all).
using System;

namespace Peppermint.DataBinding
{
    public interface INotifyPropertyChanged
    {
        event Action<object, string> PropertyChanged;
    }
}

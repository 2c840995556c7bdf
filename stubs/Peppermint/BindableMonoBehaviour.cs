// Stand-in for Peppermint Data Binding's Peppermint.DataBinding.BindableMonoBehaviour: a component view model; SetProperty stores and notifies.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace Peppermint.DataBinding
{
    public abstract class BindableMonoBehaviour : MonoBehaviour, INotifyPropertyChanged
    {
        readonly BindingEvent propertyChanged = new BindingEvent();

        public event Action<object, string> PropertyChanged
        {
            add => propertyChanged.Add(value);
            remove => propertyChanged.Remove(value);
        }

        protected virtual void NotifyPropertyChanged([CallerMemberName] string propertyName = null)
            => propertyChanged.Invoke(this, propertyName);

        protected void OnPropertyChanged([CallerMemberName] string propertyName = null) => NotifyPropertyChanged(propertyName);

        protected bool SetProperty<T>(ref T item, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(item, value)) return false;
            item = value;
            NotifyPropertyChanged(propertyName);
            return true;
        }

        protected bool SetProperty<T>(T currentValue, T newValue, Action<T> setter, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(currentValue, newValue)) return false;
            setter(newValue);
            NotifyPropertyChanged(propertyName);
            return true;
        }
    }
}

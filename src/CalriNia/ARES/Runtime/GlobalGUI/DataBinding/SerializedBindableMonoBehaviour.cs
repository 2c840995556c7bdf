/*
 * Gives a Sirenix SerializedScriptableObject property-change notification through a Peppermint
 * BindingEvent. Subscribers attach through PropertyChanged. Derived setters call SetProperty,
 * which writes and notifies only when the value actually differs.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Peppermint.DataBinding;
using Sirenix.OdinInspector;
using UnityEngine;

namespace CalriNia.ARES.Runtime.GlobalGUI.DataBinding
{
    [HelpURL(
        "https://docs.example/wiki/data-binding")]
    public abstract class SerializedBindableMonoBehaviour: SerializedScriptableObject, INotifyPropertyChanged {
        private BindingEvent _bindingEvent = new BindingEvent();

        public event Action<object, string> PropertyChanged {
            add { this._bindingEvent.Add(value); }

            remove { this._bindingEvent.Remove(value); }
        }

        protected void NotifyPropertyChanged(string propertyName) {
            this._bindingEvent.Invoke(this, propertyName);
        }

        protected void NotifyAllPropertiesChanged() {
            this.NotifyPropertyChanged(null);
        }

        /// <summary>
        /// Compares with EqualityComparer&lt;T&gt;.Default, so setting 5 over 5 returns false and
        /// notifies nobody. CallerMemberName fills in the calling property's name.
        /// </summary>
        protected bool SetProperty<T>(
            ref T storage,
            T value,
            [CallerMemberName] string propertyName = ""
        ) {
            if (EqualityComparer<T>.Default.Equals(storage, value))
                return false;
            storage = value;
            this.NotifyPropertyChanged(propertyName);
            return true;
        }

        /// <summary>
        /// Here storage is only compared and never written, so updateAction must store the value
        /// itself. It runs before the notification, so listeners read the new value.
        /// </summary>
        protected bool SetProperty<T>(
            T storage,
            T value,
            Action<T> updateAction,
            [CallerMemberName] string propertyName = ""
        ) {
            if (EqualityComparer<T>.Default.Equals(storage, value))
                return false;
            updateAction(value);
            this.NotifyPropertyChanged(propertyName);
            return true;
        }
        
    }

}

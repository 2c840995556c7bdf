/*
 * Gives bindable ScriptableObjects the same change notification as
 * SerializedBindableMonoBehaviour, plus a virtual notify step and a reset hook. Listeners
 * subscribe through PropertyChanged, and SetProperty stores the value and notifies only on a real
 * change.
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
    public abstract class SerializedBindableScriptableObject: SerializedScriptableObject, INotifyPropertyChanged {
        private BindingEvent _bindingEvent = new BindingEvent();

        /// <summary>
        /// Empty by default; subclasses override it to restore their own values.
        /// </summary>
        public virtual void ResetScriptableObjectValues()
        {
            
        }

        public event Action<object, string> PropertyChanged {
            add { this._bindingEvent.Add(value); }

            remove { this._bindingEvent.Remove(value); }
        }

        /// <summary>
        /// Because it is virtual, an override sees every notification, including those from both
        /// SetProperty overloads and from OnNotifyAllPropertiesChanged.
        /// </summary>
        protected virtual void OnNotifyPropertyChanged(string propertyName) {
            this._bindingEvent.Invoke(this, propertyName);
        }
        protected void OnNotifyAllPropertiesChanged() {
            this.OnNotifyPropertyChanged(null);
        }

        protected bool SetProperty<T>(
            ref T storage,
            T value,
            [CallerMemberName] string propertyName = ""
        ) {
            // Storage is written before notifying, so handlers read the new value. Equal values
            // return false and raise nothing.
            if (EqualityComparer<T>.Default.Equals(storage, value))
                return false;
            storage = value;
            this.OnNotifyPropertyChanged(propertyName);
            return true;
        }

        protected bool SetProperty<T>(
            T storage,
            T value,
            Action<T> updateAction,
            [CallerMemberName] string propertyName = ""
        ) {
            if (EqualityComparer<T>.Default.Equals(storage, value))
                return false;
            updateAction(value);
            this.OnNotifyPropertyChanged(propertyName);
            return true;
        }
    }

}

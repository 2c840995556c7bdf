/*
 * Extends INotifyValueChanged with an OnValueChanged event carrying an AbsValueFieldChange.
 */
using System;
using UnityEngine.UIElements;

namespace _Absorber.AppUI.Components.Field.Utils
{
    public interface IAbsValueField<TValue> : INotifyValueChanged<TValue>
    {
        event Action<AbsValueFieldChange<TValue>> OnValueChanged;
    }
}

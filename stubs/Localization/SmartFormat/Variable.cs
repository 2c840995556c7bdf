// Stand-in for Unity's UnityEngine.Localization.SmartFormat.PersistentVariables.Variable (Unity Localization): a variable holding a value of type T.
using System;
using UnityEngine.Localization.SmartFormat.Core.Extensions;

namespace UnityEngine.Localization.SmartFormat.PersistentVariables
{
    [Serializable]
    public class Variable<T> : IVariableValueChanged
    {
        private T m_Value;

        public event Action<IVariable> ValueChanged;

        public T Value
        {
            get => m_Value;
            set
            {
                if (Equals(m_Value, value))
                    return;
                m_Value = value;
                ValueChanged?.Invoke(this);
            }
        }

        public object GetSourceValue(ISelectorInfo selector) => Value;

        public override string ToString() => Value?.ToString() ?? string.Empty;
    }
}

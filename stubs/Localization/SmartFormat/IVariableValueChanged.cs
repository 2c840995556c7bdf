// Stand-in for Unity's UnityEngine.Localization.SmartFormat.PersistentVariables.IVariableValueChanged (Unity Localization): a variable that reports when its value changes.
using System;

namespace UnityEngine.Localization.SmartFormat.PersistentVariables
{
    public interface IVariableValueChanged : IVariable
    {
        event Action<IVariable> ValueChanged;
    }
}

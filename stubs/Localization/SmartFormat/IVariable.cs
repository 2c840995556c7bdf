// Stand-in for Unity's UnityEngine.Localization.SmartFormat.PersistentVariables.IVariable (Unity Localization): a value that Smart Format placeholders can name.
using UnityEngine.Localization.SmartFormat.Core.Extensions;

namespace UnityEngine.Localization.SmartFormat.PersistentVariables
{
    public interface IVariable
    {
        object GetSourceValue(ISelectorInfo selector);
    }
}

// Stand-in for Unity's UnityEngine.Localization.SmartFormat.PersistentVariables.IVariableGroup (Unity Localization): a set of named variables.
namespace UnityEngine.Localization.SmartFormat.PersistentVariables
{
    public interface IVariableGroup
    {
        bool TryGetValue(string key, out IVariable value);
    }
}

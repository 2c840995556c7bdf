// Stand-in for Unity's UnityEngine.Localization.SmartFormat.PersistentVariables.StringVariable (Unity Localization): a string variable.
using System;

namespace UnityEngine.Localization.SmartFormat.PersistentVariables
{
    [Serializable]
    public class StringVariable : Variable<string>
    {
    }
}

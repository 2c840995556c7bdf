// Stand-in for Unity's TMPro.TMP_InputValidator (TextMeshPro): checks each character typed into a TMP_InputField.
using UnityEngine;

namespace TMPro
{
    public abstract class TMP_InputValidator : ScriptableObject
    {
        public abstract char Validate(ref string text, ref int pos, char ch);
    }
}

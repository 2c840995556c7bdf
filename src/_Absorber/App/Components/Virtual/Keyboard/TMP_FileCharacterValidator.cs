/*
 * Input validator that drops any character the platform forbids in file names by returning '\0';
 * other characters are inserted at the caret, which then moves one place right.
 */
using System.IO;
using TMPro;
using UnityEngine;

namespace _Absorber.App.Components.Virtual.Keyboard
{
    [CreateAssetMenu(fileName = "TMP_FileCharacterValidator",
        menuName = "TMP_FileCharacterValidator")]
    public class TMP_FileCharacterValidator : TMP_InputValidator
    {
        public override char Validate(ref string text, ref int pos, char ch)
        {
            char[] invalidFileNameChars = Path.GetInvalidFileNameChars();
            if (System.Linq.Enumerable.Contains(invalidFileNameChars, ch))
            {
                return '\0';
            }

            text = text.Insert(pos, ch.ToString());
            pos++;
            return ch;
        }
    }
}
